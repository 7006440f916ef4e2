/*
 * Defines a designer node for a titled separator that becomes a collapsible section once it has
 * children: a header holding a title text block, followed by a content section holding the
 * children. Its theme properties come in base, Open and Close sets. GetDefaultValue derives the
 * Open and Close names from the base name, and IsVisibleProperty shows or hides each property
 * according to the root form's generator and whether children exist. GetWebForm emits markup whose
 * header onclick swaps those classes. GetAbstractWebForm emits a nested-section layout, and
 * GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit event code that toggles
 * the content's visibility and classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Messages;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormDesigner.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.TextElements;
using Jalnora.SELDAZO.WebPanelBuilderGen.View;
using Jalnora.SELDAZO.WebPanelBuilderGen.Providers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormDesigner.Common.Dialogs;
using System.Collections;
using LanviRa.Utils;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormDesigner.Common.Drag;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormDesigner.WebModel;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids that the methods below pass to GetControlNameFromId ("LineSeparatorHeader",
    /// "LineSeparatorContent" and so on) match the first argument of these ControlDef entries,
    /// whose patterns embed {InternalName}. The MethodDef binds "TitleClick" to the title text
    /// block's Click event, and GenerateTitleClickEvent carries the matching implementer attribute.
    /// </summary>
    [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Auto, ControlVisibilityType_Enum.Exposed, "LineSeparatorTitle_{InternalName}", false)]
    [MethodDef("TitleClick", MethodType_Enum.Defined, MethodVisibilityType_Enum.Exposed, "LineSeparatorTitle_{InternalName}.Click", true)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.Auto, ControlVisibilityType_Enum.Exposed, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.Auto, ControlVisibilityType_Enum.Exposed, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.Auto, ControlVisibilityType_Enum.Exposed, "LineSeparatorContent_{InternalName}", false)]
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        /// <summary>
        /// When unset, the default comes from the "Label" case of GetDefaultValue, which splits the
        /// InternalName at lower-to-upper case boundaries.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        [Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }
        /// <summary>
        /// Visible only when the root form does not use the default generator, and emitted only as
        /// the header's title attribute when the node has children.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Maximize/Minimize")]
        [NodePropertyDefinition]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }
        /// <summary>
        /// Visible only when the node has children. GetWebForm reads it to choose the Close classes
        /// instead of the Open ones, and AppendLineSeparatorInitializtionCode reads it to emit the
        /// collapsing statements.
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
        /// Visible only under the default generator. The default comes from WebFormHelper, and
        /// GetAbstractWebForm passes the value to the responsive section generator.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Base class for the title text block. GetWebForm uses it directly only when there are no
        /// children, and it is the source for the LabelOpenTheme and LabelCloseTheme defaults.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Label Class")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.Themes)]
        public ClassType LabelTheme
        {
            get { return GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }

        /// <summary>
        /// Exposes only a getter, so its value is whatever GetClassType yields, normally the
        /// resolver default: "TextBlock_LineSeparator" becomes "TextBlock_LineSeparatorClose". Used
        /// for the title when StartCollapsed is true.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Label Closed Class")]
        public ClassType LabelCloseTheme
        {
            get { return GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Defaults to LabelTheme plus "Open", e.g. "TextBlock_LineSeparatorOpen", and styles the
        /// title when the section starts expanded.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Label Opoen Class")]
        public ClassType LabelOpenTheme
        {
            get { return GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }

        /// <summary>
        /// Class of the single wrapping section that GetWebForm emits for a childless separator. It
        /// is also the base for the header's Open and Close classes.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [Description("Section Class")]
        [DefaultValue("Section_LineSeparator")]
        public ClassType SectionTheme
        {
            get { return GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Header class when expanded, e.g. "Section_LineSeparatorOpen". It is also the first class
        /// argument of the onclick script.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Section Open Class")]
        public ClassType SectionOpenTheme
        {
            get { return GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Header class when collapsed, e.g. "Section_LineSeparatorClose". It is the second class
        /// argument of the onclick script.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Section Closed Class")]
        public ClassType SectionCloseTheme
        {
            get { return GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        /// <summary>
        /// Base for the content section's Open and Close classes. GetWebForm never applies it
        /// directly.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseClassType(BaseClassTypesEnum.Section)]
        [Description("Section Content Class")]
        [DefaultValue("Section_LineSeparatorContent")]
        public ClassType SectionContentTheme
        {
            get { return GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Content section class when expanded, e.g. "Section_LineSeparatorContentOpen", and the
        /// third class argument of the onclick script.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")]
        [ReadOnly(true)]
        [Description("Section Content Open Class")]
        public ClassType SectionContentOpenTheme
        {
            get { return GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Content section class when collapsed, e.g. "Section_LineSeparatorContentClose", and the
        /// last class argument of the onclick script.
        /// </summary>
        [Category("Theme")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [ReadOnly(true)]
        [Description("Section Content Closed Class")]
        public ClassType SectionContentCloseTheme
        {
            get { return GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }

        #endregion
        #region IPropertiesVisibleResolver Members

        /// <summary>
        /// Decides which properties the designer shows, using two inputs: whether the root form
        /// uses the default generator, and whether this node has children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Expects the root element to be a WebFormNode; with any other root, the as-cast
            // yields null and the member access throws.
            bool isDefaultGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

            switch (propertyName)
            {
                case "SectionTheme":
                case "LabelTheme":
                case "Tooltip":
                case "SectionContentTheme":
                    return !isDefaultGenerator;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // The Open and Close variants are shown only when there are children, since
                    // only then does GetWebForm emit the collapsible header and content.
                    return this.Children.Count > 0 && !isDefaultGenerator;
                case "StartCollapsed":
                    return this.Children.Count > 0;
                case "ResponsiveSizes":
                    return isDefaultGenerator;
                default:
                    // Every property resolved here needs its own case; any other name throws,
                    // reporting the name and this node's path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion
        #region IPropertiesDefaultValue Members

        /// <summary>
        /// Supplies defaults for resolver-backed properties and returns true when a non-null value
        /// was produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between a lowercase letter and the uppercase letter that
                    // follows it. "CustomerAddressInfo" becomes "Customer Address Info", while
                    // "ABCDef" is unchanged because no lowercase letter precedes an uppercase one.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "LabelCloseTheme":
                    // The base ClassType is formatted through "{0}", so a null base theme gives
                    // just "Close". Otherwise "TextBlock_LineSeparator" gives
                    // "TextBlock_LineSeparatorClose"; the cases below follow the same pattern with
                    // "Open" or "Close".
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionOpenTheme":
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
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
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Every branch except ResponsiveSizes assigns a new object or string, so false can
            // come only from the ResponsiveSizes helper returning null.
            return value != null;
        }

        /// <summary>
        /// Delegates entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion
        #region BaseDesignerNode

        /// <summary>
        /// Validation of node's interanl data
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Under the default generator, a separator with no children is reported as an error
            // positioned at this node, and validation fails. Under other generators, GetWebForm
            // renders a childless separator as a plain title section.
            if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
            {
                output.Add(new OutputError(
                              string.Format(Messages.LineSeparatorMustContainChildren,
                                            this.InternalName, this.Label),
                              MessageLevel.Error,
                              new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }
    
        /// <summary>
        /// Supported node types
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters node, only these filter-level types are allowed, plus the four
            // container types yielded at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes node, the attribute-level types are added. There is no
                // else, so the general list below is yielded as well, and TextBlockNode appears
                // twice.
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
                // SDT variables are offered only when this node sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These container types are allowed in every context, including LineSeparatorNode
            // itself, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Commands that support the node
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters node, the sequence is empty and no commands are
            // offered.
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
        #region IWebFormGenerator
		/// <summary>
		/// The designer caption is the Label when it is non-empty, and otherwise falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Label;
				}
			}
		}

        
        #endregion

        #region INodeWebFormGenerator Members
        /// <summary>
        /// Builds the abstract layout: a container section whose first item holds a header section
        /// with the title, and whose second item holds the content section filled with the
        /// children. StartCollapsed is not read here, and the classes are the fixed Open names, not
        /// the theme properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode parent = this.FormDesignerPart.RootElement as WebFormNode;
            var contentControlName = this.GetControlNameFromId("LineSeparatorContent");
            // Registers the content control's name in the root form's NonDeletableTables before
            // any markup is produced.
            parent.NonDeletableTables.Add(contentControlName);

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The helper appends the content section and its children into the same builder
            // through ref, between the surrounding BeginSectionItem and EndSectionItem.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(contentControlName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }       
		/// <summary>
		/// With children, emits a header section carrying an onclick toggle plus a content section
		/// holding the children. Without children, emits only one section with the title.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count > 0)
            {
                Dictionary<string, string> hashTableLineSeparatorHeader = new Dictionary<string, string>();
                // With the default themes this builds "ChangeDivClassAndColapseDiv(event,
                // 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
                // 'Section_LineSeparatorContentOpen', 'Section_LineSeparatorContentClose')". Any
                // null theme becomes an empty quoted argument.
                string onClickScript = "ChangeDivClassAndColapseDiv(event, '" +
                              (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) +
                              "', '" +
                              (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) +
                              "', '" +
                              (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) +
                              "', '" +
                              (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) +
                              "')";
                string titleTheme;
                string contentTheme;

                //Header Section
                if (StartCollapsed)
                {
                    hashTableLineSeparatorHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    hashTableLineSeparatorHeader.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                    hashTableLineSeparatorHeader.Add("title", this.Tooltip);
                    hashTableLineSeparatorHeader.Add("onclick", onClickScript);
                    titleTheme = this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty;
                    contentTheme = this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty;
                }
                else
                {
                    hashTableLineSeparatorHeader.Add("onclick", onClickScript);
                    hashTableLineSeparatorHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
                    hashTableLineSeparatorHeader.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                    hashTableLineSeparatorHeader.Add("title", this.Tooltip);
                    titleTheme = this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty;
                    contentTheme = this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty;
                }
                // Unlike the childless branch, this overload takes the attribute dictionary, so
                // the header gets its id, class, tooltip and click handler.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.
                          BeginSection(hashTableLineSeparatorHeader,
                                       this.FormDesignerPart.Model));
                sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.TextBlock(
                    this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                    titleTheme, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                //Begin Container Panel
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.
                          BeginSection(this.GetControlNameFromId("LineSeparatorContent"), contentTheme));
                // Renders this node's children into the content section, appending through ref
                // into the same builder.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);                
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
                //End Container Panel
            }
            else
            {
                // The childless form has no id, tooltip or onclick; it is just a section with
                // SectionTheme wrapping the title styled with LabelTheme.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.
                          BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.TextBlock(
                    this.GetControlNameFromId("LineSeparatorTitleTextblock"),
                    this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19917;
        }

        /// <summary>
        /// Appends three statements only when StartCollapsed is set, and nothing otherwise. They
        /// match the hiding branch of the TitleClick handler, so the initial state equals the one a
        /// click produces when collapsing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                // Fixed ThemeClass names are used here, not the SectionContentCloseTheme property.
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }
        #endregion

        #region Title Click Event Handler
        [BaseDesignerNodeMethodImplementerAttribute("TitleClick")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            // Without children there is nothing to collapse, so no handler body is produced.
            return null;
        }

        #endregion
        #region IMethodsGenerator Members
        /// <summary>
        /// The TitleClick method gets no parameter list from this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Always false, so user-edited parameters are not kept for any method of this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion
    }
}
