/*
 * Defines a designer node for a titled, collapsible section in a web panel. Its properties hold a
 * label, a tooltip, a start-collapsed flag, responsive sizes and theme classes. Each open or
 * closed theme variant defaults to its base class name with "Open" or "Close" appended.
 * IsVisibleProperty and InternalValidateData depend on two things: whether the node has children
 * and whether the root form uses the mobile generator. GetWebForm writes a header whose onclick
 * swaps classes in the browser, and GetAbstractWebForm writes a responsive layout.
 * GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode write event code that sets the
 * content's visibility and classes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Helpers.StringHelper;
using Jalnora.Common.Properties;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.TableNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.UDMHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Collections;
using SELDAZOWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using GxWebForm = Jalnora.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   /// <summary>
   /// The ControlDef names here are the ids later passed to GetControlNameFromId, and each name
   /// pattern embeds {InternalName}, so control names change with the node's InternalName. The
   /// TitleClick method is bound to the title text block's Click event, and GenerateTitleClickEvent
   /// supplies its body.
   /// </summary>
   [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.AlwaysDisplayed, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.AlwaysDisplayed, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.AlwaysDisplayed, "LineSeparatorContent_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.SingleControl, ControlVisibilityType_Enum.AlwaysDisplayed, "LineSeparatorHeader_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.ServerUserEvent, MethodVisibilityType_Enum.PublicVisibility, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// The default comes from GetDefaultValue, which splits the camel-case InternalName into
        /// words; InternalCaption shows this label whenever it is not empty.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        [NodePropertyDefinition]
        public string Label
        {
            get
            {
                return GetPropertyValue<string>("Label");
            }
            set
            {
                SetPropertyValue("Label", value);
            }
        }

        /// <summary>
        /// GetWebForm writes this value as the header's title attribute, and IsVisibleProperty
        /// hides it on mobile forms.
        /// </summary>
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Tooltip
        {
            get
            {
                return GetPropertyValue<string>("Tooltip");
            }
            set
            {
                SetPropertyValue("Tooltip", value);
            }
        }

        /// <summary>
        /// Decides whether GetWebForm writes the open or the closed theme variants. It also decides
        /// whether AppendLineSeparatorInitializtionCode emits code to hide the content. The
        /// property is shown only while the node has children.
        /// </summary>
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                SetPropertyValue("StartCollapsed", value);
            }
        }

        /// <summary>
        /// Shown only on mobile forms; GetAbstractWebForm passes it to the responsive layout helper
        /// for the content section.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        #region Theme

        /// <summary>
        /// Used directly only when the node has no children; otherwise it is just the base from
        /// which the Open and Close variants derive their defaults.
        /// </summary>
        [DefaultValue("Section_LineSeparator")]
        [Description("Section Class")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.AnyControlStyle)]
        [NodePropertyDefinition]
        public ClassType SectionTheme
        {
            get
            {
                return GetClassType(this, "SectionTheme");
            }
            set
            {
                SetPropertyValue("SectionTheme", value);
            }
        }
        /// <summary>
        /// Read-only, resolved by GetDefaultValue; with the default base this gives
        /// "Section_LineSeparator" + "Open" = "Section_LineSeparatorOpen".
        /// </summary>
        [Description("Section Open Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ClassType SectionOpenTheme
        {
            get
            {
                return GetClassType(this, "SectionOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionOpenTheme", value);
            }
        }

        /// <summary>
        /// Read-only; the default base gives "Section_LineSeparatorClose", which GetWebForm puts on
        /// the header when the section starts collapsed.
        /// </summary>
        [Description("Section Closed Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ClassType SectionCloseTheme
        {
            get
            {
                return GetClassType(this, "SectionCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionCloseTheme", value);
            }
        }

        /// <summary>
        /// Applied to the title text block only in the childless layout; with children, GetWebForm
        /// uses LabelOpenTheme or LabelCloseTheme instead.
        /// </summary>
        [DefaultValue("TextBlock_LineSeparator")]
        [Description("Label Class")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.AnyText)]
        [NodePropertyDefinition]
        public ClassType LabelTheme
        {
            get
            {
                return GetClassType(this, "LabelTheme");
            }
            set
            {
                SetPropertyValue("LabelTheme", value);
            }
        }
         
        /// <summary>
        /// Default is LabelTheme + "Open", e.g. "TextBlock_LineSeparatorOpen"; GetWebForm puts it
        /// on the title when the section starts expanded.
        /// </summary>
        [Description("Label Opoen Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
         [NodePropertyDefinition]
        public ClassType LabelOpenTheme
        {
            get
            {
                return GetClassType(this, "LabelOpenTheme");
            }
            set
            {
                SetPropertyValue("LabelOpenTheme", value);
            }
        }


        /// <summary>
        /// Default is LabelTheme + "Close", e.g. "TextBlock_LineSeparatorClose"; GetWebForm puts it
        /// on the title when StartCollapsed is set.
        /// </summary>
        [Description("Label Closed Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
         [NodePropertyDefinition]
        public ClassType LabelCloseTheme
        {
            get
            {
                return GetClassType(this, "LabelCloseTheme");
            }
            
        }

 
        /// <summary>
        /// GetWebForm never writes this class itself, only its Open and Close variants, so it only
        /// matters as the base of their defaults.
        /// </summary>
        [Description("Section Content Class")]
        [Category("Theme")]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.AnyControlStyle)]
           [DefaultValue("Section_LineSeparatorContent")]
        [NodePropertyDefinition]
        public ClassType SectionContentTheme
        {
            get
            {
                return GetClassType(this, "SectionContentTheme");
            }
            set
            {
                SetPropertyValue("SectionContentTheme", value);
            }
        }



        /// <summary>
        /// Default "Section_LineSeparatorContentOpen"; it goes on the content section when expanded
        /// and is the third argument of the onclick script.
        /// </summary>
        [Description("Section Content Open Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
      [NodePropertyDefinition]
        public ClassType SectionContentOpenTheme
        {
            get
            {
                return GetClassType(this, "SectionContentOpenTheme");
            }
            set
            {
                SetPropertyValue("SectionContentOpenTheme", value);
            }
        }

        
        /// <summary>
        /// Default "Section_LineSeparatorContentClose"; it goes on the content section when
        /// collapsed and is the fourth argument of the onclick script.
        /// </summary>
        [Description("Section Content Closed Class")]
        [Category("Theme")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ClassType SectionContentCloseTheme
        {
            get
            {
                return GetClassType(this, "SectionContentCloseTheme");
            }
            set
            {
                SetPropertyValue("SectionContentCloseTheme", value);
            }
        }



        #endregion

        #endregion

        #region IIsVisibleProperty

        /// <summary>
        /// The mobile check reads the generator of the root WebFormNode, so every property's
        /// visibility can change when the whole form switches generator, not just this node.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isMobilePanelType = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Mobile;

            switch (propertyName)
            {
                case "StartCollapsed":

                    // Collapsing only makes sense when there is content to hide, so the flag is
                    // hidden on a childless separator.
                    return (this.Children.Count > 0);

                case "ResponsiveSizes":

                    return isMobilePanelType;

                case "Tooltip":
                case "SectionTheme":
                case "SectionContentTheme" :
                case "LabelTheme" :

                    // These base themes apply to the desktop web form, so they are hidden when the
                    // form uses the mobile generator.
                    return !isMobilePanelType;

                case "SectionCloseTheme":
                case "SectionOpenTheme":
                case "SectionContentCloseTheme" :
                case "SectionContentOpenTheme" :
                case "LabelCloseTheme":
                case "LabelOpenTheme" :

                    // The open and closed variants are used only in the collapsible layout, so
                    // they need both children and a non-mobile form.
                    return (this.Children.Count > 0) && !isMobilePanelType;

                default:
                    // Every property that has a BaseDesignerNodeVisibleResolver attribute must
                    // have a case here; a new property without one throws when its visibility is
                    // queried.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        #endregion

        #region INodeGetDefaultValue

        /// <summary>
        /// Values are read from the given property bag, not from this node, so each default follows
        /// the bag being edited. The method returns true when a value was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one:
                    // "OrderLinesSection" becomes "Order Lines Section", while "ABC" stays
                    // unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = this.GetDefaultResponsiveSizesValueForAttributesSection();
                    break;
                case "SectionCloseTheme":
                    // string.Format uses the ClassType's text; a null base formats as an empty
                    // string, leaving just "Close".
                    value = new ClassType(Model,string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(Model,string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                default:
                    // Only the properties with a BaseDesignerNodeDefaultValueResolver attribute
                    // are expected here; any other name throws.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Every branch except ResponsiveSizes always builds a non-null value, so false comes
            // only from a null responsive-size default.
            return value != null;
        }

        #endregion   
        #region IGetRowsCells Members

        /// <summary>
        /// Delegates to the shared helper, which works out the rows and cells from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region InternalValidate

        /// <summary>
        /// A mobile form rejects a childless separator with an error placed at this node; on
        /// desktop the same node is valid and renders as a plain titled section.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Mobile)
            {
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
                    MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The allowed children depend on the nearest matching ancestor. Inside a filters area only
        /// simple input and text nodes are allowed, plus the containers at the end. Inside an
        /// attributes area the field-level nodes are added to the general list.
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

                // SDT variables can be added only when this separator sits inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These container types are allowed in every context, so separators can nest inside
            // one another and inside groups, columns and tabs.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Inside attributes or filters areas the node offers no commands; elsewhere it offers
        /// eight commands that add grids, attributes, SDTs or multiple selection.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {

            if (this.IsInsideParentType<AttributesNode>())
                yield break;

            if (this.IsInsideParentType<FiltersNode>())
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

        /// <summary>
        /// Falls back to the base caption when Label is null or empty, so the designer tree always
        /// shows some caption.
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

        #endregion

        #region Methods

        /// <summary>
        /// First records the content control name in the root form's NonDeletableTables. It then
        /// builds a container with two items: a header holding the title, then the content. Open
        /// classes are hard-coded here whatever StartCollapsed or the theme properties say.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string contentControlName = GetControlNameFromId("LineSeparatorContent");
            ((this.FormDesignerPart.RootElement) as WebFormNode).NonDeletableTables.Add(contentControlName);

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
            // The children are laid out inside the content section by the responsive helper, sized
            // by ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentControlName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }


        #region IWebFormGenerator

        /// <summary>
        /// There are three cases: children with the section starting open, children with it
        /// starting collapsed, or no children. Only the first two get a clickable header and a
        /// separate content section.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count > 0)
            {
                if (!this.StartCollapsed)
                {
                    Dictionary<string, string> attributesHeader = new Dictionary<string, string>();
                    // The script receives four class names in a fixed order: section open, section
                    // close, content open, content close. A null theme is passed as an empty
                    // string, so all four quoted arguments are always present.
                    attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                                                (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
                                                (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty ) + "', '" +
                                                (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                                                (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    attributesHeader.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    // The expanded state starts with the open header class, matching the open
                    // content class set below.
                    attributesHeader.Add("class", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty));
                    attributesHeader.Add("title", this.Tooltip);

                    sb.Append(SELDAZOWebFormHelper.BeginSection(attributesHeader, FormDesignerPart.Model));
                    sb.Append(GxWebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(SELDAZOWebFormHelper.EndSection());
                    //Content
                    sb.Append(SELDAZOWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
                    // Renders the children inside the content section, between its begin and end
                    // markers.
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(SELDAZOWebFormHelper.EndSection());
                }
                else
                {
                    // This branch writes the same header attributes as the expanded branch, but
                    // the header, title and content start with their closed theme classes.
                    Dictionary<string, string> attributesHeader = new Dictionary<string, string>();
                    attributesHeader.Add("id", GetControlNameFromId("LineSeparatorHeader"));
                    attributesHeader.Add("class", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty));
                    attributesHeader.Add("title", this.Tooltip);
                    attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
                                                (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
                                                (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty ) + "', '" +
                                                (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                                                (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

                    sb.Append(SELDAZOWebFormHelper.BeginSection(attributesHeader, FormDesignerPart.Model));
                    sb.Append(GxWebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(SELDAZOWebFormHelper.EndSection());
                    //Content
                    sb.Append(SELDAZOWebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(SELDAZOWebFormHelper.EndSection());
                }
            }
            else
            {
                // A childless separator writes only a section with the base themes and the title;
                // it has no id, tooltip, onclick or content section.
                sb.Append(SELDAZOWebFormHelper.BeginSection((SectionTheme != null ? SectionTheme.ToString() : string.Empty )));
                sb.Append(GxWebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(SELDAZOWebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId() { return 19917; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes nothing unless StartCollapsed is set. It then hides the content and sets the
        /// fixed "Close" theme class names, not the configurable theme properties. This is the
        /// state GetAbstractWebForm leaves open.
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
        /// Returns null when there are no children, so there is no toggle. Otherwise it writes
        /// If/Else/EndIf code that uses the content's Visible flag as the state. The collapse
        /// branch writes the same lines as AppendLineSeparatorInitializtionCode, so a collapsed
        /// start and a clicked collapse end up in the same state.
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
        /// The TitleClick event takes no parameters, so none are supplied.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Parameters entered by the user are not kept for this node's methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

    }
}
