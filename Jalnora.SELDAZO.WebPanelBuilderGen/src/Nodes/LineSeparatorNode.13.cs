/*
 * Defines a designer node that renders a collapsible separator: a header holding a title text
 * block, followed by a content section that holds the node's children. The class attributes
 * declare the control ids used below and a TitleClick script bound to the title's Click event.
 * GetAbstractWebForm builds a nested section layout sized by ResponsiveSizes. GetWebForm builds a
 * classic layout whose classes and onclick handler depend on StartCollapsed and on whether
 * children exist. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit event code
 * that toggles the content's visibility and swaps the same fixed Open and Close class names.
 * IsVisibleProperty and GetDefaultValue serve the property attributes, deriving each Open and
 * Close class from its base theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control ids declared here (LineSeparatorTitleTextblock, LineSeparatorHeader,
    /// LineSeparatorContainer, LineSeparatorContent) are the ones passed to GetControlNameFromId
    /// below. The TitleClick method attaches to the title text block's Click event.
    /// </summary>
    [ControlDefAttribute("LineSeparatorTitleTextblock", ControlType_Enum.Block, ControlVisibilityType_Enum.WhenVisible, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorHeader", ControlType_Enum.Block, ControlVisibilityType_Enum.WhenVisible, "LineSeparatorHeader_{InternalName}", false)]
    [NodeDefinitionAttribute("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDefAttribute("LineSeparatorContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.WhenVisible, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDefAttribute("LineSeparatorContent", ControlType_Enum.Block, ControlVisibilityType_Enum.WhenVisible, "LineSeparatorContent_{InternalName}", false)]
    [MethodDefAttribute("TitleClick", MethodType_Enum.Script, MethodVisibilityType_Enum.OnAddChildNodeOrOnWorkWithMode, "LineSeparatorTitle_{InternalName}.Click", true)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties
        /// <summary>
        /// The default comes from GetDefaultValue, which splits the InternalName at lower-to-upper
        /// case boundaries. InternalCaption shows this text whenever it is not empty.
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
        /// Visible only for the non-responsive generator, because only GetWebForm writes it, as the
        /// header's title attribute.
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
        /// Shown only when the node has children, since GetWebForm reads it only in that case. It
        /// also gates the initialization code that hides the content.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Visible only for the responsive generator. GetAbstractWebForm passes it to the helper
        /// that lays out the content section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base name for LabelOpenTheme and LabelCloseTheme. It is also used directly on the title
        /// when the node has no children.
        /// </summary>
        [Category("Theme")]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Has only a getter, so its value comes from the default resolver as LabelTheme plus
        /// "Close". With the default LabelTheme, that gives TextBlock_LineSeparatorClose.
        /// </summary>
        [Category("Theme")]
        [Description("Label Closed Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        [Category("Theme")]
        [Description("Label Opoen Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Base name for SectionOpenTheme and SectionCloseTheme, which style the header when there
        /// are children. With no children, it styles the single section that wraps the title.
        /// </summary>
        [Category("Theme")]
        [Description("Section Class")]
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        [Category("Theme")]
        [Description("Section Open Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        [Category("Theme")]
        [Description("Section Closed Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base name for the content section's Open and Close classes, which GetWebForm applies
        /// according to StartCollapsed.
        /// </summary>
        [Category("Theme")]
        [Description("Section Content Class")]
        [NodePropertyDefinition]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [BaseDesignerNodeVisibleResolver("")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        [Category("Theme")]
        [Description("Section Content Open Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        [Category("Theme")]
        [Description("Section Content Closed Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion

        #region INodeIsVisible

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Computed once for every case below. The root element must be a WebFormNode;
            // otherwise the member access on the null result of "as" throws.
            bool isResponsive = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            switch (propertyName)
            {
                // These base settings apply only to the classic layout, so they are hidden under
                // the responsive generator.
                case "LabelTheme":
                case "Tooltip":
                case "SectionTheme":
                case "SectionContentTheme":
                    return !isResponsive;
                // Collapsing makes sense only with content to hide, so the option appears once the
                // node has at least one child.
                case "StartCollapsed":
                    return this.Children.Count > 0;
                // The Open and Close variants are used only by the classic layout's branch with
                // children. They are hidden when the node is empty or the generator is responsive.
                case "LabelCloseTheme":
                case "SectionCloseTheme":
                case "SectionContentCloseTheme":
                    return this.Children.Count > 0 && !isResponsive;
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionContentOpenTheme":
                    return this.Children.Count > 0 && !isResponsive;
                case "ResponsiveSizes":
                    return isResponsive;

                // Any property name not listed throws. A new property that uses a visibility
                // resolver needs its own case here.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region INodeGetDefaultValue

        /// <summary>
        /// Every branch that does not throw assigns value, so the out parameter is always set
        /// before the method returns. The method reports true when the derived value is not null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LabelCloseTheme":
                    // The base ClassType is formatted through string.Format, so a null base yields
                    // just "Close". For example, LabelTheme TextBlock_LineSeparator gives
                    // TextBlock_LineSeparatorClose.
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Label":
                    // Inserts a space between each lowercase letter and the uppercase letter after
                    // it. For example, InternalName "CustomerData" matches "rD" and becomes
                    // "Customer Data".
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "SectionCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                case "SectionContentOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        #endregion

        /// <summary>
        /// Delegates the row and cell layout entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region Validation

        /// <summary>
        /// Only the responsive generator requires children. A classic separator with no children is
        /// valid and renders just its title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0 && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                // The error position points at this node, so the message can locate it in the
                // designer. Both InternalName and Label are formatted into the text.
                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// The allowed child types depend on the ancestors. Inside a FiltersNode, only variables,
        /// actions, action groups and text blocks are added. Otherwise, nodes inside an
        /// AttributesNode first get attribute-level types, then every node gets the broad set of
        /// content nodes.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            List<Type> list = new List<Type>();
            if (this.IsInsideParentType<FiltersNode>())
                list.AddRange(new[] { typeof(VariableNode), typeof(ActionNode), typeof(ActionGroupNode), typeof(TextBlockNode) });
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
                    list.AddRange(new[] { typeof(VariableNode), typeof(AttributeNode), typeof(ActionNode), typeof(ActionGroupNode) });
                list.AddRange(new[] { typeof(ActionsNode), typeof(AttributesNode),
                  typeof(WebComponentNode), typeof(EmbeddedPageNode), typeof(ImageNode), typeof(TextBlockNode),
                  typeof(GridNode), typeof(LayoutGridNode), typeof(LayoutContentNode), typeof(FreeStyleGridNode),
                  typeof(MultipleSelectionNode), typeof(UserRegionNode), typeof(QueryViewerNode), typeof(WizardMainNode)
                });
                // An SDTVariableNode is allowed only when the separator sits inside an SDT
                // context, as judged by CommonHelpers.
                if (CommonHelpers.IsInsideSDT(this))
                    list.Add(typeof(SDTVariableNode));
            }
            // Layout containers are allowed in every context, including another LineSeparatorNode,
            // so separators can nest.
            list.AddRange(new[] { typeof(GroupNode), typeof(ColumnsNode), typeof(TabsNode), typeof(LineSeparatorNode) });
            return list;
        }

        #region IGetCommands

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            List<IBaseDesignerNodeCommand> list = new List<IBaseDesignerNodeCommand>();

            // Inside an AttributesNode or a FiltersNode, no commands are offered and the list
            // stays empty.
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
                list.AddRange(new IBaseDesignerNodeCommand[] { new CommandAddGridFromTransaction(), new CommandAddGridFromDataProvider(), new CommandAddGridFromSDT(), new CommandAddAttributesFromTransaction(), new CommandAddAttributesFromDataProvider(), new CommandAddAttributesFromSDT(), new CommandAddSDT(), new CommandAddMultipleSelection() });

            return list;
        }

        #endregion

        #region ID & BUILD

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Label is null or empty, so the tree never
                // shows a blank caption.
                if (string.IsNullOrEmpty(this.Label))
                    return base.InternalCaption;

                return this.Label;
            }
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            string controlName;
            // The root element must be a WebFormNode, or the NonDeletableTables call below throws
            // on null.
            WebFormNode webFormNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
            // The content control's name is computed once. It is used both for registration with
            // the root and for the content section emitted further down.
            controlName = this.GetControlNameFromId("LineSeparatorContent");
            webFormNode.NonDeletableTables.Add(controlName);
            StringBuilder sb = new StringBuilder();
            // Builds a container section with two items: the first holds a header section with the
            // title text block, and the second holds the content section. The header and content
            // always start with the Open class names; a collapsed start comes from the code
            // emitted by AppendLineSeparatorInitializtionCode.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
                     sb.Append(WebLayoutHelper.BeginSectionItem());
                     sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
                     sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.BeginSectionItem());
                    // The helper appends the content section and the children's layout directly
                    // into sb by reference. This call must stay between the surrounding
                    // BeginSectionItem and EndSectionItem.
                    WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
                sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Produces one of three shapes: collapsed with children, expanded with children, or a
        /// plain titled section when there are no children.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> dictionary;
            if (this.Children.Count > 0)
            {
                // In the collapsed start, the header uses SectionCloseTheme, the title uses
                // LabelCloseTheme and the content uses SectionContentCloseTheme. A null theme
                // becomes an empty class string.
                if (StartCollapsed)
                {
                    dictionary = new Dictionary<string, string>();
                    dictionary.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    dictionary.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                    dictionary.Add("title", Tooltip);
                    // The client handler receives four class names in a fixed order: header open,
                    // header close, content open, content close. Both branches pass the same
                    // order, so the handler can swap classes from either starting state.
                    dictionary.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictionary, ((FormDesignerPart)this.FormDesignerPart).Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
                else
                {
                    // Same structure as the collapsed branch; only the Open class variants differ.
                    // The dictionary keys are the same, just added in a different order.
                    dictionary = new Dictionary<string, string>();
                    dictionary.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
                    dictionary.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    dictionary.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                    dictionary.Add("title", Tooltip);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictionary, ((FormDesignerPart)this.FormDesignerPart).Model));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
                    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                }
            }
            else
            {
                // With no children there is nothing to toggle. The output is a single section with
                // SectionTheme around the title, with no id, tooltip, onclick or content section.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Emits code only when StartCollapsed is set. It hides the content and applies the same
        /// fixed Close class names used by the collapse branch of GenerateTitleClickEvent, so the
        /// first click finds Visible false and opens the content.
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

        #endregion

        #region IMethodsGenerator

        /// <summary>
        /// Returns null when the node has no children, since GetWebForm then emits no content
        /// control to toggle.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                // The toggle reads the content's current Visible state. When visible, it hides the
                // content and applies the Close classes to both content and header; otherwise, it
                // shows the content and applies the Open classes. These are fixed style class
                // names, not the theme properties.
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
            return null;
        }

        /// <summary>
        /// TitleClick takes no parameters, so null is returned for any method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method, whatever the argument.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion
    }
}
