/*
 * Defines a designer node for a titled separator that can collapse the child nodes under it in a
 * web panel design tree. Its title, tooltip, collapse flag, responsive sizes and theme classes
 * live in the node's property bag. IsVisibleProperty and GetDefaultValue decide which of those
 * properties are shown and what they default to, and GetSupportChildsTypes and GetCommands decide
 * what can be added beneath it. GetAbstractWebForm writes markup through the section and item
 * layout helpers. GetWebForm writes section and text block markup with themed classes and a click
 * handler. Two methods emit event code text that switches the content control between shown and
 * hidden: one toggles it on a title click, and one hides it at startup.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Helpers.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.DataCache;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Every control and method name pattern embeds {InternalName}, so renaming the node renames
    /// the generated controls. The TitleClick event target uses the same name pattern as the title
    /// text block control, and GenerateTitleClickEvent supplies that event's body.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotRelevant, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotRelevant, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotRelevant, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Panel, ControlVisibilityType_Enum.NotRelevant, "LineSeparatorTitle_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Button, MethodVisibilityType_Enum.NotRelevant, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// The "InternalName" resolver defers the default to GetDefaultValue, which splits the
        /// internal name at lowercase-to-uppercase boundaries. InternalCaption and every markup
        /// builder show this value.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }

        }
        /// <summary>
        /// IsVisibleProperty hides this in resource web forms. GetWebForm writes it only as the
        /// header's title attribute, and only when the node has children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinitionAttribute]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the node has children. It selects the Close
        /// classes in GetWebForm and turns on the hide statements in
        /// AppendLineSeparatorInitializtionCode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinitionAttribute]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only for resource web forms. Its default comes from
        /// WebFormHelper, and GetAbstractWebForm passes it to the responsive content section.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Styles
        /// <summary>
        /// This is the base text block class. The read-only LabelOpenTheme and LabelCloseTheme
        /// default to its formatted text plus "Open" or "Close". For example, a base formatted as
        /// TextBlock_LineSeparator yields TextBlock_LineSeparatorOpen.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.TextBlockClass)]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Label Class")]
        public ClassType LabelTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// This property has only a getter, so its value is always the default built in
        /// GetDefaultValue from LabelTheme with "Close" appended. GetWebForm uses it for the title
        /// when the node starts collapsed.
        /// </summary>
        [ReadOnly(true)]
        [Category("Theme"), Description("Label Closed Class")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelCloseTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// The default is LabelTheme with "Open" appended. GetWebForm uses it for the title of an
        /// expanded separator that has children.
        /// </summary>
        [ReadOnly(true)]
        [Category("Theme"), Description("Label Opoen Class")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelOpenTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// This class is used on its own only in GetWebForm's childless branch. It is also the base
        /// from which SectionOpenTheme and SectionCloseTheme are derived.
        /// </summary>
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [Category("Theme"), Description("Section Class")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// The default is SectionTheme with "Open" appended. It is the header class of an expanded
        /// separator and the first argument of the client click call.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// The default is SectionTheme with "Close" appended. It is the header class when
        /// StartCollapsed is set and the second argument of the client click call.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// This is the base class for the content section. Its Open and Close variants, rather than
        /// the base itself, are written to the markup.
        /// </summary>
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.SectionClass)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Content Class")]
        public ClassType SectionContentTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// The default is SectionContentTheme with "Open" appended. It is the content section class
        /// when the node is expanded and the third argument of the client click call.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// The default is SectionContentTheme with "Close" appended. It is the content section
        /// class when StartCollapsed is set and the fourth argument of the client click call.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Theme"), Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return BaseDesignerNode.GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
        #endregion
        
        #region IsVisibleProperty
        /// <summary>
        /// The root element must be a WebFormNode: any other type makes the "as" cast null and the
        /// member access throw. An unlisted property name throws a WebPanelDesignerException, so
        /// each new property using a "" visible resolver needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isResourceWebForm = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResourceWebForm);
            switch (propertyName)
            {
                case "LabelTheme":
                case "Tooltip":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isResourceWebForm;
                // A separator without children renders no collapsible content in GetWebForm, so
                // the collapse flag is hidden until a child exists.
                case "StartCollapsed":
                    return this.Children.Count > 0;
                case "ResponsiveSizes":
                    return isResourceWebForm;
                // The Open and Close classes are read only by GetWebForm's branch for nodes with
                // children. They are therefore shown only when children exist and the form is not
                // a resource web form.
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionContentCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionCloseTheme":
                case "SectionOpenTheme":
                    return this.Children.Count > 0 && !isResourceWebForm;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, new object[] { propertyName, this.Path }));
            }
        }
        #endregion

        #region GetDefaultValue
        /// <summary>
        /// Returns true only when a non-null value was produced. An unlisted property name throws a
        /// WebPanelDesignerException instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // This inserts a space between each lowercase letter and the uppercase letter
                    // after it. "CustomerData" becomes "Customer Data", while "ABCDef" stays
                    // unchanged because no lowercase letter comes before an uppercase one. A null
                    // InternalName makes Regex.Replace throw.
                    value = Regex.Replace(properties.GetPropertyValue<String>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "LabelOpenTheme":
                    // The derived class name is the base ClassType's formatted text plus a fixed
                    // suffix. A null base formats as an empty string, which gives just "Open".
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "ResponsiveSizes":
                    // This is the only case that can make the method return false, because the
                    // regex result and each new ClassType are never null.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, new object[] { propertyName, this.Path }));
            }
            return value != null;
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// The row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Only a childless separator in a resource web form fails validation. It adds a warning
        /// that points at this node and returns false. An empty separator in any other form passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResourceWebForm)
            {
                output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this)}));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The FiltersNode check comes first, so a separator inside filters gets only the
        /// filter-level types plus the common tail. The last four types are yielded in every case,
        /// which lets separators, groups, columns and tabs nest inside one another.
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
                // Inside attributes, these field-level types are added in front of the general
                // layout types rather than replacing them.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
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

                // SDTVariableNode is offered only when CommonHelpers.IsInsideSDT reports this node
                // as inside one.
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

        #region IGetCommands Members

        /// <summary>
        /// The iterator yields nothing when the node is inside attributes or filters. Otherwise it
        /// creates eight new command instances on each enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();
            }
        }

        #endregion

        /// <summary>
        /// Falls back to the base caption when Label is null or empty, so the tree never shows a
        /// blank caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                else
                    return Label;
            }
        }

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The content control's name is registered in the root form's NonDeletableTables
            // before any markup is built.
            string lineSeparatorContent = (string)this.GetControlNameFromId("LineSeparatorContent");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(lineSeparatorContent);
            StringBuilder sb = new StringBuilder();
            // The markup is a container section with two items: a header section holding the title
            // text block, then the responsive content section. The literal Open class names here
            // must match those in GenerateTitleClickEvent, which switches between them and their
            // Close counterparts.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper writes the content section, named after the content control and sized by
            // ResponsiveSizes, directly into sb through the ref parameter.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(lineSeparatorContent, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Output has three forms: expanded or collapsed when the node has children, and a plain
        /// titled section when it has none.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();
                // The client call receives four class names in a fixed order: section open,
                // section close, content open and content close. Any null theme is passed as an
                // empty string.
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? (this.SectionOpenTheme).ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? (this.SectionCloseTheme).ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? (this.SectionContentOpenTheme).ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? (this.SectionContentCloseTheme).ToString() : string.Empty) + "')";

                // Both branches attach the same onclick. They differ only in whether the header,
                // title and content get the Open or the Close classes.
                if (!StartCollapsed)
                {
                    properties.Add("onclick", onClick);
                    properties.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    properties.Add("class", (this.SectionOpenTheme != null ? (this.SectionOpenTheme).ToString() : string.Empty));
                    properties.Add("title", Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(properties, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                        (LabelOpenTheme != null ? (LabelOpenTheme).ToString() : string.Empty),
                        this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? (SectionContentOpenTheme).ToString() : string.Empty)));
                    // The children's markup goes inside the content section in both branches, so a
                    // collapsed separator still emits its children.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    properties.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    properties.Add("class", (this.SectionCloseTheme != null ? (this.SectionCloseTheme).ToString() : string.Empty));
                    properties.Add("title", Tooltip);
                    properties.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(properties, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                        (LabelCloseTheme != null ? (LabelCloseTheme).ToString() : string.Empty),
                        this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? (SectionContentCloseTheme).ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // A childless separator gets no id, onclick, tooltip or content section. It gets
                // only the base section and label classes around the title.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme != null ? (SectionTheme).ToString() : string.Empty)));
                sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                    (LabelTheme != null ? (LabelTheme).ToString() : string.Empty),
                    this.Label));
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
        /// Emits nothing unless StartCollapsed is set. When it is set, it writes three statements
        /// that hide the content and apply the same Close class names as the close branch of
        /// GenerateTitleClickEvent.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// Returns null when the node has no children. Otherwise it returns an If/Else block that
        /// checks whether the content is visible. Visible content is hidden and switched to the
        /// Close classes. Hidden content is shown and switched back to the Open classes.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine((String)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// Returns null for every method definition, including TitleClick.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
    }

}
