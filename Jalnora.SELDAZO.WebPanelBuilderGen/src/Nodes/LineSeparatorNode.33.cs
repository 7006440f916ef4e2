/*
 * Defines a web panel designer node that shows a titled line separator and, when it has children,
 * a content section that can be collapsed under it. Its settings (label, tooltip, collapse state,
 * responsive sizes and theme classes) live in the node's property bag. IsVisibleProperty decides
 * which settings show, depending on whether the root form uses a generator and whether the node
 * has children, and GetDefaultValue derives the Open and Close classes from their base classes.
 * GetWebForm and GetAbstractWebForm write the form markup. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit the event code that switches the content's visibility
 * and classes at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Core.Classes;
using Artech.Core;
using Artech.Common.Collections;
using Artech.Architecture.Common.Package;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Base;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Suggestions;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids passed to GetControlNameFromId below match the first argument of these ControlDef
    /// entries, and each control name is built from a template holding {InternalName}. The
    /// TitleClick event is bound to the title textblock's Click.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Always, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Always, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.NoControl, ControlVisibilityType_Enum.Always, "LineSeparatorContent_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// When no title is set, GetDefaultValue's "Label" case builds one from InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
        [Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the root form uses a generator other than None; GetWebForm puts it in
        /// the header's title attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the node has children, because without children there is no content
        /// section to collapse. GetWebForm uses it to pick the Close classes, and
        /// AppendLineSeparatorInitializtionCode uses it to hide the content at start.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the root form's generator is None. GetAbstractWebForm passes it to the
        /// helper that lays out the content section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        #endregion

        #region Theme

        /// <summary>
        /// Base class for the title. The read-only LabelOpenTheme and LabelCloseTheme default to
        /// its string form with "Open" or "Close" appended, so "TextBlock_LineSeparator" gives
        /// "TextBlock_LineSeparatorOpen" and "TextBlock_LineSeparatorClose".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Class")]
        [BaseClassType(BaseClassTypesEnum.CLASS_LINE_SEPARATOR)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Has no setter, so its value comes only from the default that GetDefaultValue derives
        /// from LabelTheme.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// With no children, GetWebForm uses this class directly for the title section. With
        /// children, only the Open and Close variants derived from it are used.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Class")]
        [BaseClassType(BaseClassTypesEnum.CLASS_SECTION)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparator")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Open Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Closed Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Base class for the content section under the header. GetDefaultValue derives
        /// SectionContentOpenTheme and SectionContentCloseTheme from it by appending "Open" or
        /// "Close".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Class")]
        [BaseClassType(BaseClassTypesEnum.CLASS_SECTION)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparatorContent")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [ReadOnly(true)]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue(value); }
        }

        #endregion

        #region Visibility And Default Values

        /// <summary>
        /// The cast requires the form's root element to be a WebFormNode. Any other property name
        /// throws, so a new property that has a visible resolver needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // True for every generator except None. Most of the theme settings only matter in that
            // case, while ResponsiveSizes only matters in the None case.
            var isFormExternalObject = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        return !isFormExternalObject;
                    }
                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                    {
                        return isFormExternalObject;
                    }
                // The derived classes matter only for the collapsible layout, which GetWebForm
                // writes only when there are children.
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionCloseTheme":
                case "SectionOpenTheme":
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                    {
                        return (Children.Count > 0) && isFormExternalObject;
                    }
                case "StartCollapsed":
                    {
                        return (Children.Count > 0);
                    }
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }

        /// <summary>
        /// Returns true only when a non-null value was produced. The Open and Close classes read
        /// their base class from the same property bag, so they follow any change to LabelTheme,
        /// SectionTheme or SectionContentTheme until they are set themselves.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "LabelOpenTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
                        break;
                    }
                case "LabelCloseTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
                        break;
                    }
                case "SectionOpenTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
                        break;
                    }
                case "SectionCloseTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
                        break;
                    }
                case "SectionContentOpenTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
                        break;
                    }
                case "SectionContentCloseTheme":
                    {
                        value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
                        break;
                    }

                case "Label":
                    // Puts a space at each change from a lowercase letter to an uppercase one.
                    // "ProductInfo" becomes "Product Info", while "ABCDef" stays unchanged because
                    // no lowercase letter is followed by an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;


                // Any property without a default resolver ends up here and throws instead of
                // returning false.
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }
        #endregion
        #region IGetRowsCells
        /// <summary>
        /// The row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region Override BaseDesign Methods

        /// <summary>
        /// An empty separator is an error only when the form's generator is None. With a generator,
        /// it is accepted and GetWebForm writes just the title section.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.None)
            {
                output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in order: inside a FiltersNode, only the filter-level controls are
        /// offered, even when an AttributesNode is also an ancestor. Inside an AttributesNode, the
        /// attribute-level controls come first, followed by the full list. The four container types
        /// at the end are offered in every case, which lets separators nest.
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
                // SDT variables are offered only when the node sits inside an SDT.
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

        #endregion

        #region IGetCommands

        /// <summary>
        /// Inside attributes or filters, yield break gives an empty sequence, so no add commands
        /// are offered there.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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

        #region Override KBObject Methods

        /// <summary>
        /// Falls back to the base caption when Label is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get { return String.IsNullOrEmpty(Label) ? base.InternalCaption : Label; }
        }

        #endregion

        #region AbstractWebForm
        /// <summary>
        /// Writes a container section with two items: a header section holding the title textblock,
        /// then the content section with its children. The Begin and End calls must stay paired in
        /// this order. The classes are fixed to the Open variants here; a collapsed start is
        /// applied only through the lines emitted by AppendLineSeparatorInitializtionCode.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            string contentName;
            contentName = GetControlNameFromId("LineSeparatorContent");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(contentName);
            sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper writes the children into the content section, using ResponsiveSizes and
            // appending to the same builder by reference.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }
        #endregion

        #region IWebgenerateTagForm
        /// <summary>
        /// Writes one of three shapes. With children and StartCollapsed, the header and content use
        /// the Close classes. With children and not collapsed, they use the Open classes. With no
        /// children, a plain title section is written without an id or click handler.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            Dictionary<string, string> attributes;
            sb = new StringBuilder();

            if (this.Children.Count > 0)
            {
                // Passes the four section classes to the client handler, turning null into an
                // empty quoted string. With the default themes the arguments are
                // 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
                // 'Section_LineSeparatorContentOpen' and 'Section_LineSeparatorContentClose',
                // assuming each class prints as its name.
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme == null ? String.Empty : SectionOpenTheme.ToString()) + "', '" + (SectionCloseTheme == null ? String.Empty : SectionCloseTheme.ToString()) + "', '" +
                    (SectionContentOpenTheme == null ? String.Empty : SectionContentOpenTheme.ToString()) + "', '" + (SectionContentCloseTheme == null ? String.Empty : SectionContentCloseTheme.ToString()) + "')";
                // The two branches differ only in the header, title and content classes and in the
                // order the attributes are added.
                if (this.StartCollapsed)
                {
                    attributes = new Dictionary<string, string>();
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", SectionCloseTheme == null ? String.Empty : SectionCloseTheme.ToString());
                    attributes.Add("title", this.Tooltip);
                    attributes.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme == null ? String.Empty : LabelCloseTheme.ToString(), Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme == null ? String.Empty : this.SectionContentCloseTheme.ToString()));
                    // The children are written inside the content section, between its Begin and
                    // End.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    attributes = new Dictionary<string, string>();
                    attributes.Add("onclick", onClick);
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", SectionOpenTheme == null ? String.Empty : SectionOpenTheme.ToString());
                    attributes.Add("title", this.Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme == null ? String.Empty : LabelOpenTheme.ToString(), Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme == null ? String.Empty : this.SectionContentOpenTheme.ToString()));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // Without children, SectionTheme and LabelTheme are used directly, because the
                // Open and Close variants only matter for collapsing.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme == null ? String.Empty : SectionTheme.ToString()));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme == null ? String.Empty : LabelTheme.ToString(), Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// A fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Emits nothing when StartCollapsed is false. Otherwise it writes the same three
        /// statements as the hide branch of GenerateTitleClickEvent, so the first click on the
        /// title opens the content.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Builds the body of the TitleClick event, which toggles the content based on its current
        /// Visible value and sets the header and content classes to match. Returns null when there
        /// are no children, so no event code is produced for a title-only separator.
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
        /// The TitleClick event gets no parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method, so no user parameters are kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }


    }
}
