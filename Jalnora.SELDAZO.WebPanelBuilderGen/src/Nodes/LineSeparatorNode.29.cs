/*
 * Defines a web panel designer node that draws a titled separator, which becomes a collapsible
 * section once it has child nodes. Its settings (title, tooltip, collapse flag, responsive sizes
 * and theme classes) live in the node's property bag. IsVisibleProperty and GetDefaultValue decide
 * which settings are shown and how missing ones are derived, mostly from whether the form's
 * generator is WorkWithNet2Fiori and whether the node has children. GetWebForm emits classic form
 * markup and GetAbstractWebForm emits responsive layout markup. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event source that toggles the same content and header
 * controls, so all of them must agree on the control ids declared on the class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resource;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef and MethodDef entries give each control id a name pattern built on
	/// {InternalName}. The generators look those ids up through GetControlNameFromId, so the id
	/// strings used below must match these declarations exactly.
	/// </summary>
	[NodeDefinition(
			"LineSeparator",
			false,
			"LanviRa.Resources.Icons, LineSeparator",
			typeof(LanviRa.Resources.Icons),
			CaptionProperties = "Label",
			InternalNameDescription = "ControlName",
			InternalNameVisible = true
		)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}.Click", true)]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.None, ControlVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorHeader", ControlType_Enum.None, ControlVisibilityType_Enum.Public, "LineSeparatorHeader_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Public, "LineSeparatorContainer_{InternalName}", false)]
    [ControlDef("LineSeparatorContent", ControlType_Enum.None, ControlVisibilityType_Enum.Public, "LineSeparatorContent_{InternalName}", false)]

    
    public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Node Properties

        /// <summary>
        /// When no title is set, the default comes from the "Label" case of GetDefaultValue, which
        /// splits InternalName into words at each lowercase-to-uppercase boundary.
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
        /// Goes into the header's title attribute, and only in the with-children branch of
        /// GetWebForm. IsVisibleProperty hides it under WorkWithNet2Fiori.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("Maximize/Minimize")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        /// <summary>
        /// Shown only when the node has children. In GetWebForm it selects the Close classes
        /// instead of the Open ones. In AppendLineSeparatorInitializtionCode it makes the content
        /// start hidden.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }
        #region ResponsiveSizes
        /// <summary>
        /// Shown only for the WorkWithNet2Fiori generator. The default comes from WebFormHelper,
        /// and the value is passed on when GetAbstractWebForm lays out the children.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #endregion


        // labels

        [NodePropertyDefinition]
        [Description("Label Class")]
        [Category("Theme")]
        [DefaultValue("TextBlock_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.WebTextBlock)]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        public ClassType LabelTheme
        {
            // Read through GetClassType instead of a plain property read. Its string form is the
            // base name that the LabelOpenTheme and LabelCloseTheme defaults append their suffix
            // to.
            get { return (ClassType)GetClassType(this, "LabelTheme"); }
            set { SetPropertyValue("LabelTheme", value); }
        }


        /// <summary>
        /// Has a getter only. When unset, it defaults to LabelTheme plus "Close", for example
        /// TextBlock_LineSeparator becomes TextBlock_LineSeparatorClose. Used for the title text
        /// block when StartCollapsed is true.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType LabelCloseTheme
        {
            get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
        }

        /// <summary>
        /// Defaults to LabelTheme plus "Open", for example TextBlock_LineSeparatorOpen. Used for
        /// the title text block of an expanded separator with children.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Label Opoen Class")]
        [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType LabelOpenTheme
        {
            get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
            set { SetPropertyValue("LabelOpenTheme", value); }
        }


        // sections

        [NodePropertyDefinition]
        [Description("Section Class")]
        [Category("Theme")]
        [DefaultValue("Section_LineSeparator")]
        [BaseClassType(BaseClassTypesEnum.WebLayout)]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        public ClassType SectionTheme
        {
            // Used only by the childless branch of GetWebForm, as the class of the single section
            // that wraps the title.
            get { return (ClassType)GetClassType(this, "SectionTheme"); }
            set { SetPropertyValue("SectionTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionTheme plus "Open", for example Section_LineSeparatorOpen. It is the
        /// header class when expanded and the first class name passed to the onclick script.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
            set { SetPropertyValue("SectionOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionTheme plus "Close", for example Section_LineSeparatorClose. It is the
        /// header class when StartCollapsed is true and the second class name given to the onclick
        /// script.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
            set { SetPropertyValue("SectionCloseTheme", value); }
        }

        // sections content 
        [NodePropertyDefinition]
        [Description("Section Content Class")]
        [Category("Theme")]
        [DefaultValue("Section_LineSeparatorContent")]
        [BaseClassType(BaseClassTypesEnum.WebLayout)]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        public ClassType SectionContentTheme
        {
            // Base name for the content section's Open and Close variants. It is never written
            // into markup directly.
            get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
            set { SetPropertyValue("SectionContentTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Open", for example
        /// Section_LineSeparatorContentOpen. It is the content section class when expanded and the
        /// third onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Open Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionContentOpenTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

        /// <summary>
        /// Defaults to SectionContentTheme plus "Close", for example
        /// Section_LineSeparatorContentClose. It is the content section class when collapsed and
        /// the fourth onclick argument.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Section Content Closed Class")]
        [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
        [BaseDesignerNodeVisibleResolver("")] //No resolver to hide this property.
        [Category("Theme")]
        [ReadOnly(true)]
        public ClassType SectionContentCloseTheme
        {
            get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
            set { SetPropertyValue("SectionContentCloseTheme", value); }
        }
       

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Reads the root form's generator on every call. Each property routed here needs its own
        /// case, because any other name reaches the default branch and throws
        /// WebPanelDesignerException.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Requires the form designer's root element to be a WebFormNode. Otherwise the as-cast
            // yields null and the member access throws.
            bool isWorkWithNet2Fiori = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithNet2Fiori;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return isWorkWithNet2Fiori;
                case "LabelCloseTheme":
                case "LabelOpenTheme":
                case "SectionOpenTheme":
                case "SectionCloseTheme":
                case "SectionContentOpenTheme":
                case "SectionContentCloseTheme":
                    // Only the with-children branch of GetWebForm uses the Open and Close
                    // variants, so a childless node hides them whatever the generator.
                    if (this.Children.Count <= 0)
                        return false;
                    return !isWorkWithNet2Fiori;
                case "LabelTheme":
                case "SectionTheme":
                case "SectionContentTheme":
                case "Tooltip":
                    return !isWorkWithNet2Fiori;
                // Collapsing only has meaning when there is content to hide, and this rule does
                // not depend on the generator.
                case "StartCollapsed":
                    return this.Children.Count > 0;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Fills value for each supported property and returns true when it is non-null. An unknown
        /// name throws, just as in IsVisibleProperty.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Inserts a space between a lowercase letter and the uppercase letter after
                    // it. For example, OrderDetailsSection becomes "Order Details Section", while
                    // HTMLView stays unchanged because no lowercase letter comes before its
                    // capitals. A null InternalName makes Regex.Replace throw.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "LabelOpenTheme":
                    // Formats the base ClassType and appends the suffix, then wraps the result as
                    // a new ClassType in this model. If the base theme is null, string.Format
                    // renders it as empty, giving just "Open".
                    value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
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
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            // Every case assigns a new object or a string, so false comes back only if a helper or
            // Regex returns null.
            return value != null;
        }

        #endregion

        #region IGetRowsCells Members

        /// <summary>
        /// Delegates entirely to WebFormHelper, which works out the rows and cells from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region BaseDesignerNode

        /// <summary>
        /// A childless separator is reported as an error only under WorkWithNet2Fiori. The error is
        /// attached at this node's designer position, and returning false marks the data invalid.
        /// Other generators accept it and render just the title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.Children.Count == 0)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithNet2Fiori)
                {
                    output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Yields the allowed child types lazily, depending on the node's ancestors. Inside a
        /// FiltersNode, only filter-level controls and the four container types at the end are
        /// allowed. Inside an AttributesNode, attribute-level controls come before the general
        /// list, so TextBlockNode may be yielded twice.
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
                // SDT variables are offered only when CommonHelpers reports that this node sits
                // inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These container types, including another LineSeparatorNode, are allowed in every
            // context, so separators can nest.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);

        }

        #endregion

        #region Context menu
        /// <summary>
        /// Offers no context-menu commands when the node is nested in an AttributesNode or a
        /// FiltersNode. Elsewhere it yields eight commands for adding grids, attributes, SDTs and
        /// multiple selection.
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

        #region Auxiliary methods

        /// <summary>
        /// Shows the title in the designer tree and falls back to the base caption when Label is
        /// null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Label))
                    return base.InternalCaption;
                return Label;
            }
        }
        #endregion

        #region IAbstractWebFormGenerator

        /// <summary>
        /// Builds a container section with two items. The first holds a header section with the
        /// title text block, and the second holds the responsive content section with the children.
        /// The header and content class names are fixed Open names, whatever StartCollapsed is. A
        /// collapsed start is applied at run time by AppendLineSeparatorInitializtionCode.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Opened - closed sections
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            // The content control name is registered in the root form's NonDeletableTables and is
            // also the id of the content section built below.
            string content = (string)this.GetControlNameFromId("LineSeparatorContent");
            webFormNode.NonDeletableTables.Add(content);
            StringBuilder sb = new StringBuilder();

            // The outer container gets no class, since null is passed as the class argument.
            sb.Append(WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            string lstTxtIDOpen = (string) this.GetControlNameFromId("LineSeparatorTitleTextblock");
            sb.Append(WebLayoutHelper.TextBlock(lstTxtIDOpen, "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            // Writes the child controls into a section named after the content control, using
            // ResponsiveSizes for their widths and appending to the same builder.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(content, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// With no children, emits one section holding only the title text block. With children,
        /// emits a clickable header section and then a content section that wraps the children's
        /// markup.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count <= 0)
            {
                // A null theme becomes an empty class string here and in every theme read below.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                string lstTxtIDOpen = (string)this.GetControlNameFromId("LineSeparatorTitleTextblock");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(lstTxtIDOpen, (this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty), this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // -- Title -- (When clicing here, the content is shown or hidden)
                string onClick = "ChangeDivClassAndColapseDiv(event, '" + //have to detect event source
                                    (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" +
                                    (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" +
                                    (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
                                    (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) +
                                    "')";


                // Attributes for the header section. The onclick script built above receives the
                // four class names in this order: section open, section close, content open,
                // content close. With the default themes, that is 'Section_LineSeparatorOpen',
                // 'Section_LineSeparatorClose', 'Section_LineSeparatorContentOpen',
                // 'Section_LineSeparatorContentClose'.
                Dictionary<string, string> sectionAttributes = new Dictionary<string, string>();

                // Both branches add the same four distinct keys, so Dictionary.Add cannot collide.
                // They differ only in choosing the Close or Open header, label and content
                // classes.
                if (this.StartCollapsed)
                {
                    sectionAttributes.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    sectionAttributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
                    sectionAttributes.Add("title", this.Tooltip);
                    sectionAttributes.Add("onclick", onClick);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionAttributes, this.FormDesignerPart.Model));

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    // This content section stays open while the children are written and is closed
                    // after them, after the if/else.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));

                }
                else
                {
                    sectionAttributes.Add("onclick", onClick);
                    sectionAttributes.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
                    sectionAttributes.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
                    sectionAttributes.Add("title", this.Tooltip);

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionAttributes, this.FormDesignerPart.Model));

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));

                }
                // Appends every child's markup inside the content section opened in whichever
                // branch ran.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns a constant help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19917;
        }
            #endregion

            #region Initialization code
        
        /// <summary>
        /// Emits nothing when StartCollapsed is false. Otherwise it adds three statements that hide
        /// the content and set the Close classes, matching the first branch of
        /// GenerateTitleClickEvent. It uses fixed ThemeClass names, not the node's theme
        /// properties.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (this.StartCollapsed)
            {
                // The content control's name followed by ".Visible = False", so the section starts
                // hidden at run time.
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
            }
        }
            #endregion

            #region TitleClick Methods

        /// <summary>
        /// Supplies the body of the TitleClick event declared on the class. A childless node
        /// returns null, so no body is produced. Otherwise the body checks the content's Visible
        /// flag and flips it, swapping the content and header classes between the fixed Open and
        /// Close theme names.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            if (this.Children.Any())
            {
                StringBuilder source = new StringBuilder();
                source.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False" );
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                source.AppendLine("Else" );
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                    source.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                source.AppendLine("EndIf");
                return source.ToString();
            }
            return null;
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// TitleClick gets no generated parameter list.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        /// <summary>
        /// Returning false means parameters a user edited are not kept for these generated methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion
    }
}
