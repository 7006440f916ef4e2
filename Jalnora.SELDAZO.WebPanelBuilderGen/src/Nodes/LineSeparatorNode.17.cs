/*
 * Defines a designer node for a titled, collapsible separator in a web panel form tree. The
 * designer asks it which properties to show and what their defaults are through IsVisibleProperty
 * and GetDefaultValue. Both answers depend on whether the root WebFormNode uses the
 * abstract-layout generator and whether the node has children. The node renders in two ways:
 * GetAbstractWebForm emits nested layout sections, and GetWebForm emits HTML sections whose
 * classes come from Open/Close themes built from the base themes. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that toggles the content section.
 * Validation, allowed child types and offered commands depend on where the node sits in the tree.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids (LineSeparatorContainer, LineSeparatorTitleTextblock,
    /// LineSeparatorHeader, LineSeparatorContent) are the ids passed to GetControlNameFromId
    /// throughout the class. The TitleClick MethodDef targets the Click event of the title control,
    /// whose name template matches the LineSeparatorTitleTextblock ControlDef.
    /// GenerateTitleClickEvent supplies its body through the matching
    /// BaseDesignerNodeMethodImplementer("TitleClick").
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator",
           typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
           CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.onlyDesktop,
        "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.onlyDesktop,
        "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Container, ControlVisibilityType_Enum.onlyDesktop,
       "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Container, ControlVisibilityType_Enum.onlyDesktop,
       "LineSeparatorContent_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.onlyDesktop, "LineSeparatorTitle_{InternalName}.Click", true)]
   
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,
      
        IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// Answers the visibility question for each property that names a visible resolver. The
        /// answer is computed from two facts: whether the root form uses the abstract-layout
        /// generator, and whether this node has any children. For example, in a classic layout with
        /// no children, SectionTheme is visible, but SectionOpenTheme and StartCollapsed are
        /// hidden.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The generator kind is read from the root element on every call, so visibility
            // follows any later change of the form's generator.
            bool isAbstractLayout = ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout);

                switch (propertyName)
                {
                    case "SectionTheme":
                    case "SectionContentTheme":
                    case "LabelTheme":
                    case "Tooltip":
                        // The base themes and the tooltip only feed GetWebForm, so they are hidden
                        // when the abstract layout is used.
                        return (!isAbstractLayout);
                    case "SectionOpenTheme":
                    case "SectionCloseTheme":
                    case "SectionContentOpenTheme":
                    case "SectionContentCloseTheme":
                    case "LabelOpenTheme":
                    case "LabelCloseTheme":
                        // Open/Close themes are only used by GetWebForm's branch that has
                        // children, so they need children and a classic layout.
                        return ((Children.Count > 0) && !isAbstractLayout);
                    case "StartCollapsed":
                        // Collapsing needs content to hide, so this is shown only once the node
                        // has children, in either layout.
                        return (Children.Count > 0);
                    case "ResponsiveSizes":
                        // Responsive sizes are only consumed by GetAbstractWebForm, so they show
                        // only in the abstract layout.
                        return isAbstractLayout;
                        
                        default:
                        // Any property name not listed here is a programming error and raises a
                        // designer exception naming the property and this node's path.
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                            propertyName, this.Path));
                }
        }

        /// <summary>
        /// Produces a default for each property that names a default resolver, and returns true
        /// only when a non-null value was produced. The derived themes append a suffix to the text
        /// of their base theme. For example, if SectionTheme prints as Section_LineSeparator,
        /// SectionOpenTheme defaults to Section_LineSeparatorOpen and SectionCloseTheme to
        /// Section_LineSeparatorClose.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
         
                switch (propertyName)
                {
                    case "Label":
                        // Inserts a space wherever a lowercase letter is followed by an uppercase
                        // one, so an InternalName of CustomerData gives the label "Customer Data".
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        break;

                    case "SectionOpenTheme":
                        value = new ClassType(base.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                        break;

                    case "SectionContentOpenTheme":
                        value = new ClassType(base.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                        break;

                    case "SectionCloseTheme":
                        value = new ClassType(base.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                        break;

                    case "SectionContentCloseTheme":
                        value = new ClassType(base.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                        break;

                    case "LabelOpenTheme":
                        value = new ClassType(base.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                        break;

                    case "LabelCloseTheme":
                        value = new ClassType(base.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                        break;

                    case "ResponsiveSizes":
                        // The responsive default is computed by the helper from this node's
                        // current state.
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;

                    default:
                         // Unknown property names are rejected in the same way as in
                         // IsVisibleProperty, so both switches must be kept in step with the
                         // resolver attributes on the properties.
                         throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                }

                // A null result from a case is reported as "no default" instead of being stored.
                return (value != null);
            
            

        }

        /// <summary>
        /// The default comes from GetDefaultValue's "Label" case, which is derived from
        /// InternalName. The label is both the title text in every rendering and the caption shown
        /// by InternalCaption.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Label 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Label"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Label", value); }
        }

        /// <summary>
        /// Rendered as the HTML title attribute of the header in GetWebForm. Its visibility comes
        /// from IsVisibleProperty, which hides it in the abstract layout.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Tooltip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Chooses between the collapsed and expanded branches of GetWebForm, and controls whether
        /// AppendLineSeparatorInitializtionCode emits anything.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Passed to the helper that writes the content section in GetAbstractWebForm. Its default
        /// is computed by GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #region  Class properties
        /// <summary>
        /// Used as the title class only when the node has no children. It is also the base from
        /// which LabelOpenTheme and LabelCloseTheme are derived.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.TextBlockClass)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("LabelTheme", (object)value); }
        }

        /// <summary>
        /// Read-only value derived from LabelTheme plus "Open". It is used for the title when the
        /// node has children and does not start collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Opoen Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelOpenTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("LabelOpenTheme", (object)value); }
        }

        /// <summary>
        /// Derived from LabelTheme plus "Close". It is used for the title when the node has
        /// children and starts collapsed.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Label Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        public ClassType LabelCloseTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Used as the outer section class only when the node has no children. It is also the base
        /// of SectionOpenTheme and SectionCloseTheme.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionTheme", (object)value); }
        }

        /// <summary>
        /// Header class in the expanded rendering, and the first class argument passed to the
        /// client-side onclick call.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionOpenTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionOpenTheme", (object)value); }
        }

        /// <summary>
        /// Header class in the collapsed rendering, and the second class argument of the onclick
        /// call.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        public ClassType SectionCloseTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionCloseTheme", (object)value); }
        }

        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionContentTheme", (object)value); }
        }

        /// <summary>
        /// Content section class when the node starts expanded, and the third onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Open Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentOpenTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionContentOpenTheme", (object)value); }
        }

        /// <summary>
        /// Content section class when the node starts collapsed, and the fourth onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Theme")]
        [Description("Section Content Closed Class")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        public ClassType SectionContentCloseTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SectionContentCloseTheme", (object)value); }
        }
        #endregion

        /// <summary>
        /// Shows the label as the node caption, and falls back to the base caption when the label
        /// is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;
                return Label;
            }
        }    
        
        #region IWebFormGenerator
        /// <summary>
        /// Builds abstract-layout markup. A container section holds two items: the first is a
        /// header section wrapping the title textblock, and the second is the content section
        /// written by the responsive helper. The class names are fixed literals here, not the theme
        /// properties, and the Begin/End calls must stay balanced for the nesting to close
        /// correctly.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNode;
            string id;
            StringBuilder outputHTMLAbstract;

            webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
            id = GetControlNameFromId("LineSeparatorContent");
			// Registers the content control name with the root form as non-deletable before any
			// markup is produced.
			webFormNode.NonDeletableTables.Add(id);
            
            outputHTMLAbstract = new StringBuilder();
            outputHTMLAbstract.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            // First container item, which holds the header.
            outputHTMLAbstract.Append(WebLayoutHelper.BeginSectionItem());
            outputHTMLAbstract.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            outputHTMLAbstract.Append(WebLayoutHelper.BeginSectionItem());
            outputHTMLAbstract.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
            outputHTMLAbstract.Append(WebLayoutHelper.EndSectionItem());
            outputHTMLAbstract.Append(WebLayoutHelper.EndSection()); //End of ContainerHeader section
            outputHTMLAbstract.Append(WebLayoutHelper.EndSectionItem());

            // Second container item, which holds the content. The helper appends the content
            // section, including its children, straight into the shared builder.
            outputHTMLAbstract.Append(WebLayoutHelper.BeginSectionItem());
            WebFormHelper.GenerateResponsiveAttributesInFormSection(id, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref outputHTMLAbstract, webFormPart); ;
            outputHTMLAbstract.Append(WebLayoutHelper.EndSectionItem());
            // Closes the outer container opened at the start.
            outputHTMLAbstract.Append(WebLayoutHelper.EndSection());

            return outputHTMLAbstract.ToString();
        }

        /// <summary>
        /// Builds classic HTML in one of three shapes. With no children, it writes only a themed
        /// section holding the title. With children, it writes a header section with a click
        /// handler plus a content section holding the children. The collapsed and expanded shapes
        /// differ only in which Open or Close classes they apply. A null theme is written as an
        /// empty class.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder outputHTML;
            Dictionary<string, string> attributes;
            Dictionary<string, string> attributes2;

            outputHTML = new StringBuilder();

            // A separator without children has nothing to collapse, so no header id, tooltip,
            // onclick or content section is written.
            if (this.Children.Count > 0)
            {
                // A collapsed start uses the Close classes for the header, title and content. The
                // expanded branch below uses the Open classes.
                if (this.StartCollapsed)
                {
                    // Close Attributes
                    attributes = new Dictionary<string, string>();
                    attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes.Add("class", (this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty);
                    attributes.Add("title", this.Tooltip);
                    // The script call always receives the four classes in the same order: section
                    // open, section close, content open, content close. This lets the client
                    // toggle in either direction whatever the starting state.
                    attributes.Add("onclick",   "ChangeDivClassAndColapseDiv(event, '" +
                         ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" +
                         ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '"+
                         ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                         ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) +  "')");

                    // The header section is written from the attribute dictionary, so each key may
                    // be added only once.
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));
                    outputHTML.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme!=null ? LabelCloseTheme.ToString():string.Empty, Label));
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    // The content section carries the LineSeparatorContent control name. Its
                    // children are written inside it before the section is closed.
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref outputHTML, webFormPart);
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    //Open Attributes
                    attributes2 = new Dictionary<string, string>();
                    // The arguments are in the same order as in the collapsed branch; only the
                    // header and title classes differ.
                    attributes2.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                              ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" +
                              ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" +
                              ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                              ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attributes2.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributes2.Add("class", (this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty);
                    attributes2.Add("title", this.Tooltip);

                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes2, this.FormDesignerPart.Model));
                    outputHTML.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme!=null ? LabelOpenTheme.ToString():string.Empty, Label));
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref outputHTML, webFormPart);
                    outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((this.SectionTheme != null) ? this.SectionTheme.ToString() : string.Empty));
                outputHTML.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme!=null ? LabelTheme.ToString():string.Empty, Label));
                outputHTML.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return outputHTML.ToString();
        }
        #endregion

        #region IGetHelpPageId Members
        public override int GetHelpPageId()
        {
            return 19917;
        }
        #endregion
      
        #region Validate Operations

        /// <summary>
        /// Fails validation only when the node is empty in an abstract layout. An empty separator
        /// in a classic layout passes, because it still renders its title. The error names the
        /// node's InternalName and Label and points at this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if ((this.Children.Count == 0) && ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout))
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label),
                    MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;

            }
            return true;
        }
                                      
        #endregion

        #region Allowed Child nodes
        /// <summary>
        /// Lists the child node types allowed under this separator. The Filters check is made
        /// first, so a separator inside both Filters and Attributes gets the filter list. For
        /// example, inside Filters the allowed types are Variable, Action, ActionGroup and
        /// TextBlock plus the four container types at the end; everywhere else the general content
        /// list applies.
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
                // Inside Attributes, the field-level types are added on top of the general list
                // that follows.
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

                // The SDT variable type is allowed only when the node is inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // The four container types are always allowed in every context, including another
            // LineSeparatorNode, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion
     
        #region Code Generator IMethodsGenerator implementation

        /// <summary>
        /// Emits an If/Else/EndIf body for the title click that hides or shows the content control
        /// and swaps the header and content classes. These classes are fixed literals, not the
        /// theme properties. For example, if the content is visible, the generated code sets
        /// Visible to False and applies the Close classes. Returns null when there are no children,
        /// since there is no content to toggle.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
                

            }
            else
            {
                return null;
            }
        }

        #endregion  
        /// <summary>
        /// Appends the same three statements as the collapsing half of the click event, but only
        /// when StartCollapsed is set. Otherwise the builder is left untouched. It does not check
        /// for children.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {

                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
            }
        }

        #region Code Generator IGetCommands Members

        /// <summary>
        /// Offers no commands when the node is inside an Attributes or Filters node. Elsewhere it
        /// offers the same eight grid, attribute, SDT and multiple-selection commands in a fixed
        /// order.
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

        #region Code Generator IMethodswithParameters implementation
        /// <summary>
        /// Returns null for every method definition, so no parameters are generated for TitleClick.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, so user-edited parameters are never kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion
        #region IGetRowsCells members

        /// <summary>
        /// Row and cell layout is computed entirely by the shared helper from this node.
        /// </summary>
        public string[][] GetRowsCells() {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion
    }
}
