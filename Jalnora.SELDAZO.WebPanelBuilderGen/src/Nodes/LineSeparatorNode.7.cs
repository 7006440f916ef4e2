/*
 * Models a collapsible, titled separator node in a web panel designer tree and generates its
 * markup and event code. Property values live in the node's property bag. IsVisibleProperty hides
 * or shows them according to whether the root form uses the responsive generator and whether the
 * node has children. GetDefaultValue derives each Open/Close style class from a base theme by
 * adding a suffix. GetWebForm writes classic sections whose header carries a client-side toggle
 * script. GetAbstractWebForm writes the responsive layout. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that shows or hides the content container
 * and swaps its classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;

using System.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Four container controls are declared here; GetControlNameFromId looks up their names by
    /// these IDs. Each name pattern embeds {InternalName}, so every separator gets distinct control
    /// names.
    /// </summary>
    [ControlDef("LineSeparatorContent", ControlType_Enum.Container, ControlVisibilityType_Enum.NotVisible, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Container, ControlVisibilityType_Enum.NotVisible, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.NotVisible, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.NotVisible, "LineSeparatorTitle_{InternalName}", false)]

    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "LineSeparatorTitle_{InternalName}.Click", true)]
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// The default is resolved in GetDefaultValue by splitting InternalName into words.
        /// InternalCaption also shows this value in the designer.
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
        /// Hidden under the responsive generator. It is written as the header's title attribute
        /// only when the classic section has children.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Offered only when the node has children. It picks the initial Open or Close classes in
        /// GetWebForm and drives AppendLineSeparatorInitializtionCode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// The default comes from WebFormHelper; the value is passed on only in GetAbstractWebForm.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return (GetPropertyValue<ResponsiveSizes>("ResponsiveSizes")); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region Theme properties

        /// <summary>
        /// Base class for the title; LabelOpenTheme and LabelCloseTheme default to this name plus
        /// "Open" or "Close".
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Class")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("TextBlock_LineSeparator")]
        [Category("Theme")]
        public ClassType LabelTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "LabelTheme");
            }
            set
            {
                SetPropertyValue("LabelTheme", value);
            }
        }
        /// <summary>
        /// Has no setter, so it always comes from the bag or its default. With the default
        /// LabelTheme "TextBlock_LineSeparator" it resolves to "TextBlock_LineSeparatorClose".
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Closed Class")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [ReadOnly(true)]
        public ClassType LabelCloseTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "LabelCloseTheme");
            }
        }

        /// <summary>
        /// Marked read-only for the property grid, yet a setter is present, so code can still store
        /// a value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        public ClassType LabelOpenTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "LabelOpenTheme");
            }
            set
            {
                SetPropertyValue("LabelOpenTheme", value);
            }
        }

        /// <summary>
        /// Base class for the header section. It is used directly only when the node has no
        /// children; otherwise the Open/Close variants apply.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Class")]
        [BaseClassType(BaseClassTypesEnum.InternalControlContainer)]
        [BaseDesignerNodeVisibleResolver("")]      
        [DefaultValue("Section_LineSeparator")]
        [Category("Theme")]
        public ClassType SectionTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionTheme");
            }
            set
            {
                SetPropertyValue("SectionTheme", value);
            }
        }
        /// <summary>
        /// Default is SectionTheme plus "Open", e.g. "Section_LineSeparatorOpen". It is the
        /// expanded header class and the first argument to the toggle script.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Open Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionOpenTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionOpenTheme", value);
            }
        }
        /// <summary>
        /// Default is SectionTheme plus "Close". It is the collapsed header class and the second
        /// toggle-script argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionCloseTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionCloseTheme", value);
            }
        }

        /// <summary>
        /// Base class for the content section. GetWebForm never writes it directly; only the
        /// derived Open/Close classes reach the markup.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Class")]
        [BaseClassType(BaseClassTypesEnum.InternalControlContainer)]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Section_LineSeparatorContent")]
        [Category("Theme")]
        public ClassType SectionContentTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionContentTheme");
            }
            set
            {
                SetPropertyValue("SectionContentTheme", value);
            }
        }
        /// <summary>
        /// Default "Section_LineSeparatorContentOpen"; the third toggle-script argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionContentOpenTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionContentOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionContentOpenTheme", value);
            }
        }
        /// <summary>
        /// Default "Section_LineSeparatorContentClose"; the fourth toggle-script argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Category("Theme")]
        public ClassType SectionContentCloseTheme
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionContentCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionContentCloseTheme", value);
            }
        }
        #endregion

        #region INodeIsVisibleProperty

        /// <summary>
        /// Answers visibility for every property that has a visible resolver. Each such property
        /// name must have a case here, or the designer gets an exception.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The root element must be a WebFormNode, or this cast throws. The generator type
            // splits the properties into classic-only and responsive-only sets.
            bool isResponsive = ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebFormGenerator;

            switch (propertyName)
            {
                // Collapsing makes sense only when there is content to hide.
                case "StartCollapsed":
                    return Children.Count > 0;
                // Base themes and the tooltip apply only to classic output.
                case "Tooltip":
                case "SectionTheme":
                case "LabelTheme":
                case "SectionContentTheme":
                    return !isResponsive;
                // Derived classes need both children and the classic generator, because a
                // childless separator uses only the base themes.
                case "SectionOpenTheme":
                case "SectionContentOpenTheme":
                case "LabelOpenTheme":
                case "LabelCloseTheme":
                case "SectionCloseTheme":
                case "SectionContentCloseTheme":
                    return Children.Count > 0 && !isResponsive;
                // Exactly the reverse of the classic-only properties.
                case "ResponsiveSizes":
                    return isResponsive;
                default:
                    // Reached when a property names a visible resolver that has no case above.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion


        #region INodeGetDefaultValue
        /// <summary>
        /// Produces defaults for properties that declare a default resolver. The result tells the
        /// caller whether a usable value was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between a lowercase letter and a following uppercase one.
                    // "CustomerInfo" becomes "Customer Info", while "myHTTPLink" becomes "my
                    // HTTPLink" because uppercase runs stay joined.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "SectionOpenTheme":
                    // The base ClassType is formatted as text and suffixed. This reads the current
                    // SectionTheme, so changing the base changes the derived default.
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;

                case "SectionCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;

                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                case "SectionContentCloseTheme":                  
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;

                // May return null, in which case this method returns false.
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    // Any property name without a case here throws, matching the rule in
                    // IsVisibleProperty.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            // A null value from any case counts as "no default".
            return value != null;
        }

        #endregion
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        /// <summary>
        /// Validation fails only for a childless separator under the responsive generator. With
        /// children, or under classic output, it passes without checking anything else.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count != 0)
            {
                return true;
            }
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebFormGenerator)
            {
                return true;
            }

            // The error is tied to this node's designer position, so the message can lead back to
            // the separator.
            output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
        }


        /// <summary>
        /// The allowed child types depend on ancestors. Inside a filters node only a small set is
        /// allowed. Elsewhere, variable, attribute and action items are added only inside an
        /// attributes node, plus the broad container list. SDTVariableNode is allowed only inside
        /// an SDT.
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

            // These four container types are allowed in every context, including LineSeparatorNode
            // itself, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// The add-grid, add-attributes, SDT and multiple-selection commands are offered only when
        /// neither an attributes node nor a filters node is an ancestor. Inside either one, no
        /// command is offered.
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

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption for a null or empty label.
                if (string.IsNullOrEmpty((this.Label)))
                    return base.InternalCaption;

                return this.Label;
            }
        }

        /// <summary>
        /// Builds the responsive layout: an outer container with two items, a header section
        /// holding the title textblock and the content section. The hard-coded Open classes are
        /// used regardless of StartCollapsed and of the theme properties.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string dependencyResourceName;

            var items = ((WebFormNode)this.FormDesignerPart.RootElement);
            // The content control name is used twice: it is recorded on the root node and it names
            // the content section passed to the helper.
            dependencyResourceName = (string)this.GetControlNameFromId("LineSeparatorContent");
            // Records the content name in the root WebFormNode's NonDeletableTables collection.
            items.NonDeletableTables.Add(dependencyResourceName);

            StringBuilder sb = new StringBuilder();
            
            // Begin and end calls must stay balanced. Each BeginSection/BeginSectionItem below is
            // closed in reverse order before returning.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            // Second item of the outer container; it holds the content section.
            sb.Append(WebLayoutHelper.BeginSectionItem());
            
            // The helper writes the content section into the same builder by ref, using
            // ResponsiveSizes and the hard-coded "Section_LineSeparatorContentOpen" class.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(dependencyResourceName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb,  webFormPart);

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Builds classic markup. With children it writes a clickable header plus a content section
        /// in either the collapsed or the expanded state. Without children it writes a plain titled
        /// section.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count > 0)
            {
                Dictionary<string, string> header;

                // The collapsed state uses the Close classes for the header, title and content. A
                // null theme becomes an empty class string.
                if (StartCollapsed)
                {
                    header = new Dictionary<string, string>();
                    header.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    header.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty);
                    header.Add("title", Tooltip);
                    // The script call receives four class names in a fixed order: header open,
                    // header close, content open, content close. A null theme becomes an empty
                    // quoted argument.
                    header.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty) + "')");
                    sb.Append(CommonWebFormHelper.BeginSection(header, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : String.Empty, this.Label));
                    sb.Append(CommonWebFormHelper.EndSection());

                    sb.Append(CommonWebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty));
                    // The children are written inside the content section between its begin and
                    // end.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(CommonWebFormHelper.EndSection());
                }
                else
                {
                    // The expanded state uses the same header attributes, added in a different
                    // order. It differs only in using the Open classes.
                    header = new Dictionary<string, string>();
                    header.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : String.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : String.Empty) + "')");
                    header.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    header.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : String.Empty);
                    header.Add("title", Tooltip);
                    sb.Append(CommonWebFormHelper.BeginSection(header, this.FormDesignerPart.Model));
                    sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : String.Empty, this.Label));
                    sb.Append(CommonWebFormHelper.EndSection());

                    sb.Append(CommonWebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : String.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(CommonWebFormHelper.EndSection());
                }
            }
            else
            {
                // No id, tooltip or click handler here, so a childless separator is a static
                // title.
                sb.Append(CommonWebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : String.Empty));
                sb.Append(WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : String.Empty, this.Label));
                sb.Append(CommonWebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// When StartCollapsed is set, writes three statements that hide the content and set its
        /// Close classes; otherwise it writes nothing. The class names are hard-coded rather than
        /// taken from the theme properties.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        /// <summary>
        /// With children, returns an If/Else block that toggles the content's Visible flag and
        /// swaps the content and header classes between the hard-coded Open and Close names. For a
        /// content control named X the first line is "If X.Visible". Without children it returns
        /// null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public String GenerateTitleClickEvent()
        {
            if (Children.Any())
            {
                StringBuilder toReturn = new StringBuilder();
                toReturn.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose"); 
                toReturn.AppendLine("Else");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                toReturn.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                toReturn.AppendLine("EndIf");
                
                return toReturn.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns null for every method definition, TitleClick included.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

    }
}
