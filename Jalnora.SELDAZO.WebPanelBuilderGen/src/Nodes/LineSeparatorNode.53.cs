/*
 * Defines a designer node for a titled separator section that can be collapsed, together with how
 * it validates, what it may contain and the markup it emits. Its settings live in the node's
 * property bag, and IsVisibleProperty and GetDefaultValue are the resolvers the property
 * attributes point to. Each Open and Close theme class defaults to its base theme's name with
 * "Open" or "Close" appended. Visibility and validation depend on two things: whether the root
 * WebFormNode uses the Form generator, and whether the node has children. GetWebForm writes a
 * clickable header and a content section around the children, or a plain labelled section when
 * there are none. GetAbstractWebForm and AppendUserControlLoadCode emit the responsive layout
 * markup and the load code that register the content control by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Web;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.NodePropertyPersistence;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UdmGUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Compatibility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Artech.Common.Collections;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "LineSeparatorHeader" and "LineSeparatorContent" that are later passed to
    /// GetControlNameFromId match these two ControlDef entries, so renaming either entry means
    /// changing every call that uses its id.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.HTML, ControlVisibilityType_Enum.OnlyAnEditorControl, "LineSeparatorHeader_{InternalName}")]
    [ControlDef("LineSeparatorContent", ControlType_Enum.HTML, ControlVisibilityType_Enum.OnlyAnEditorControl, "LineSeparatorContent_{InternalName}")]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetCommands, IGetRowsCells
    {
        #region Properties
        /// <summary>
        /// When no value is set, GetDefaultValue("Label") derives one from InternalName.
        /// InternalCaption also falls back to the base caption while this is null or empty.
        /// </summary>
        [NodePropertyDefinition][BaseDesignerNodeDefaultValueResolver("InternalName")] [Description("Title")]    public string Label { get { return GetPropertyValue<string>(); } set { SetPropertyValue(value); } }
        /// <summary>
        /// This is emitted as the header's title attribute in GetWebForm. IsVisibleProperty hides
        /// it under the Form generator.
        /// </summary>
        [NodePropertyDefinition][BaseDesignerNodeVisibleResolver("OnParentChange")][DefaultValue("Maximize/Minimize")] public string Tooltip { get { return GetPropertyValue<string>(); } set { SetPropertyValue(value); } }
        /// <summary>
        /// GetWebForm uses this to choose between the Close and Open classes, and it is written
        /// into the generated load code. It is shown only when the node has children.
        /// </summary>
        [NodePropertyDefinition][BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")][DefaultValue(false)] public bool StartCollapsed { get { return GetPropertyValue<bool>(); } set { SetPropertyValue(value); } }

        /// <summary>
        /// GetAbstractWebForm reads this value. IsVisibleProperty shows it only under the Form
        /// generator, and its default comes from WebFormHelper.
        /// </summary>
        [NodePropertyDefinition(),BaseDesignerNodeVisibleResolver("OnParentChange"),BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(value); }
        }

        #endregion

        #region theme
        /// <summary>
        /// This is the base name for LabelOpenTheme and LabelCloseTheme. It is applied directly
        /// only to the plain section that is emitted when there are no children.
        /// </summary>
        [Category("Theme")] [Description("Label Class")] [NodePropertyDefinition, DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)] [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme { get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); } }

        /// <summary>
        /// This property has a getter only and is marked ReadOnly, so its value always comes from
        /// GetDefaultValue, which uses LabelTheme's name plus "Close". With the default theme that
        /// gives "TextBlock_LineSeparatorClose".
        /// </summary>
        [Category("Theme")] [Description("Label Closed Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelCloseTheme { get { return (ClassType)GetClassType(this, "LabelCloseTheme"); } }

        /// <summary>
        /// The default is LabelTheme's name plus "Open", for example "TextBlock_LineSeparatorOpen".
        /// It is used for the label when the section starts expanded.
        /// </summary>
        [Category("Theme")] [Description("Label Opoen Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelOpenTheme { get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); } }


        /// <summary>
        /// This class is used by the plain section that is emitted when the node has no children.
        /// It is also the base name for SectionOpenTheme and SectionCloseTheme.
        /// </summary>
        [Category("Theme")] [Description("Section Class")] [NodePropertyDefinition, DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Section)] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme { get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); } }

        /// <summary>
        /// This is the header's class when the section starts expanded. It is also the first class
        /// name passed to the click handler.
        /// </summary>
        [Category("Theme")] [Description("Section Open Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionOpenTheme{get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }}

        /// <summary>
        /// This is the header's class when StartCollapsed is true. It is also the second class name
        /// passed to the click handler.
        /// </summary>
        [Category("Theme")] [Description("Section Closed Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionCloseTheme { get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); } }


        /// <summary>
        /// This is the base name for the classes of the content section that wraps the children.
        /// </summary>
        [Category("Theme")] [Description("Section Content Class")] [NodePropertyDefinition, DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.Section)] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme { get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); } }

        /// <summary>
        /// This is the content section's class when the section starts expanded. It is also the
        /// third class name in the click handler.
        /// </summary>
        [Category("Theme")] [Description("Section Content Open Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentOpenTheme { get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); } }

        /// <summary>
        /// This is the content section's class when StartCollapsed is true. It is also the fourth
        /// class name in the click handler.
        /// </summary>
        [Category("Theme")] [Description("Section Content Closed Class")] [NodePropertyDefinition, ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")] [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentCloseTheme { get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); } }

        #endregion


        /// <summary>
        /// This resolves visibility for every property that has a BaseDesignerNodeVisibleResolver,
        /// using two facts: whether the root form uses the Form generator, and whether this node
        /// has children.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isInsideWebForm = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Form;
            switch (propertyName)
            {
                case "SectionTheme":
                case "Tooltip":
                case "SectionContentTheme":
                case "LabelTheme":
                    // These base theme and tooltip properties apply only to the output of
                    // generators other than Form.
                    return !isInsideWebForm;
                case "StartCollapsed":
                    // Collapsing only has an effect when there is content to hide, so the option
                    // stays hidden until a child exists.
                    return Children.Count > 0;
                case "ResponsiveSizes":
                    return isInsideWebForm;
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The derived Open and Close classes are used only by the header and content
                    // pair, which GetWebForm emits only when there are children.
                    return Children.Count > 0 && !isInsideWebForm;
            }

            // Any property name not listed above throws an exception. A new property that uses a
            // visibility resolver must therefore get a case here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// This supplies defaults for properties with a BaseDesignerNodeDefaultValueResolver. It
        /// reads the other values it needs from the given property bag, not from this node.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    //Label default value
                    value = properties.GetPropertyValue<string>("InternalName");
                    // A space is put between each lowercase letter and the uppercase letter after
                    // it, so "CustomerName" becomes "Customer Name" and "myHTMLPage" becomes "my
                    // HTMLPage".
                    value = Regex.Replace((string)value, @"([a-z])([A-Z])", @"$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "LabelOpenTheme":
                    // The ClassType is formatted by string.Format. A null base theme formats as an
                    // empty string, which gives the name "Open".
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                default:
                    // Any name with no case here throws an exception, so every property using this
                    // resolver needs a matching branch.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            }
            // The result is true only when a non-null default was produced.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Under the Form generator, a separator with no children is reported as an error at this
        /// node's designer position, and validation fails. Under other generators, an empty
        /// separator is allowed.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                WebFormGenerators_Enum.Form && Children.Count == 0)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The FiltersNode check comes first, so a node that is under both filters and attributes
        /// gets the short filter list. Under AttributesNode the field-level types are added before
        /// the general list, which means TextBlockNode is yielded twice. The four container types
        /// at the end are allowed in every case, including nested separators.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (IsInsideParentType<AttributesNode>())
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
                    // SDT variables can be added only when this node sits inside an SDT.
                    yield return typeof(SDTVariableNode);
                }
            }
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // comandos que no son para filtros
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
            {
                // Inside attributes or filters, no commands are offered at all.
                yield break;
            }

            // Outside attributes and filters, eight commands are offered that add grids,
            // attributes, an SDT or a multiple selection under this node.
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
            get { return String.IsNullOrEmpty(Label) ? base.InternalCaption : Label; }
        }

        /// <summary>
        /// This emits the responsive layout markup that the Form generator uses for the content
        /// control, rather than the collapsible header markup.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            WebFormNode nodeForm = this.FormDesignerPart.RootElement as WebFormNode;
            string loadGridCode = (string)this.GetControlNameFromId("LineSeparatorContent");
            // The content control's name is added to the root form's NonDeletableTables.
            nodeForm.NonDeletableTables.Add(loadGridCode);

            var result = new StringBuilder();
            // The helper appends into result, which is passed by reference, so the returned string
            // holds whatever the helper wrote.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(loadGridCode, this.ResponsiveSizes, this, ref result, webFormPart);
            return result.ToString();
        }

        /// <summary>
        /// With children, this writes a header section holding the label, closes it, then opens a
        /// content section that wraps the children's markup. Without children, it writes only a
        /// labelled section.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();

            if (Children.Count > 0)
            {
                Dictionary<string, string> headerAttributes = new Dictionary<string, string>();
                // The handler receives four class names in this order: open header, closed header,
                // open content, closed content. Any null theme becomes ''. With the default
                // themes, and assuming each ClassType prints as its name, the result is
                // ChangeDivClassAndColapseDiv(event, 'Section_LineSeparatorOpen',
                // 'Section_LineSeparatorClose', 'Section_LineSeparatorContentOpen',
                // 'Section_LineSeparatorContentClose').
                string onClick = String.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty,
                                                        this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty,
                                                        this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty,
                                                        this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty);
                if (StartCollapsed)
                {
                    // In the collapsed branch, the header, the label and the content section all
                    // start with their Close classes.
                    headerAttributes.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    headerAttributes.Add("class", (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty));
                    headerAttributes.Add("title", this.Tooltip);
                    headerAttributes.Add("onclick", onClick);
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
                    result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                }
                else
                {
                    // In the expanded branch, the same attributes are set with the Open classes
                    // for the header, the label and the content section.
                    headerAttributes.Add("onclick", onClick);
                    headerAttributes.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    headerAttributes.Add("class", (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty));
                    headerAttributes.Add("title", this.Tooltip);
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
                    result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
                }
                // Child markup is appended inside the content section that was just opened.
                // Because the header section is already closed, the content section is its sibling
                // and not nested inside it.
                WebFormHelper.GenerateAttributesInFormSection(this, ref result, webFormPart);
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // With no children there are no ids and no click handler: only the base section
                // and label classes are used.
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                result.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
                result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return result.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }
        /// <summary>
        /// Appends to the given StringBuilder the code that loads the LineSeparator control.
        /// </summary>
        internal void AppendUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode nodeForm = this.FormDesignerPart.RootElement as WebFormNode;
            string controlVariableName;

            controlVariableName = (string)nodeForm.GetVariableNameFromId("LineSeparatorControlsListItem");
            sb.AppendLine(string.Format("&{0} = new()", controlVariableName));
            // AttachedControl points to the content control, and that control name has to exist in
            // the generated form.
            sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", controlVariableName, this.GetControlNameFromId("LineSeparatorContent")));
            // A bool formats as "True" or "False" in the generated line.
            sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", controlVariableName, this.StartCollapsed));
            sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", controlVariableName, this.Label));
            // The arguments are deliberately out of order: {1} is the list variable and {0} is the
            // item, so the line reads as adding the item to the list.
            sb.AppendLine(string.Format("&{1}.Add(&{0})", controlVariableName, nodeForm.GetVariableNameFromId("LineSeparatorControlsList")));
        }

    }
}
