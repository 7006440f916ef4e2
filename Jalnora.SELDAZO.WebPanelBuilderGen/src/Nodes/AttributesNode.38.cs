/*
 * Models one section of a web panel design that holds attributes, variables and nested content. It
 * also turns that section into form markup. The class attributes declare ids for the section's
 * variable, events, subroutines and controls, each with a name template built from the node's
 * InternalName. Properties live in the node's property bag, while IsVisibleProperty and
 * GetDefaultValue decide which properties the designer grid shows and what their defaults are,
 * based on the root form's generator, the Title, the LayoutSlotName and the parent node.
 * GetWebForm builds classic table HTML. GetAbstractWebForm builds responsive markup through
 * CardComponentGeneratorHelper. The ApplyTransformation methods paste one of these into the
 * matching slot of a layout definition. When BasedOnSDT is set, the node also supplies an
 * SDT-typed variable and a load-code stub.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing.Design;
using System.Drawing;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Xsl;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.GX;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Genexus.Common.Helpers.HtmlParts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, MethodDef and VariableDef is the id that this class
    // later looks up through GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId,
    // such as "TitleTextblock" or "SDTVariable". The last string is the name template, which
    // contains {InternalName}.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "Title")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TitleCell_Attributes_{InternalName}", true)]

    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // Yields the fixed set of child node types first and then adds SDT-related types only
        // under the conditions below. Child kinds offered by the designer therefore change when
        // BasedOnSDT or the grid's GridSDT changes.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(VariableNode);
            yield return typeof(AttributeNode);
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
            yield return typeof(TextBlockNode);
            yield return typeof(FreeStyleGridNode);
            yield return typeof(GridNode);
            yield return typeof(LayoutGridNode);
            yield return typeof(LayoutContentNode);
            yield return typeof(WebComponentNode);
            yield return typeof(ActionsNode);
            yield return typeof(EmbeddedPageNode);
            yield return typeof(ImageNode);
            yield return typeof(MultipleSelectionNode);
            yield return typeof(UserRegionNode);
            yield return typeof(QueryViewerNode);

            // The node's own SDT takes precedence. Only an SDT-based section may hold SDT field
            // nodes together with nested AttributesNode sections, which GetLevelSDT resolves
            // through the parent chain.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
        }
        public override string InternalCaption
        {
            get
            {
                // Inside a grid or a multiple-selection node the caption becomes "Summary", which
                // matches the Right default alignment chosen in GetDefaultValue for the same
                // parents.
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                    return "Summary";

                return base.InternalCaption;
            }
        }
        // Each enumeration creates fresh command instances, so no command state is shared between
        // calls.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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
        
        #region Properties

        // An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty and
        // skips the title row in GetWebForm. It also switches the default SectionClass to the
        // without-title class.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }
        
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [Description("Icon")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only in the grid. It is the InternalName of the layout definition slot this section
        // fills. When it is empty, DescriptionsLayout falls back to the designer settings instead
        // of the layout object.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        // Limited to Left or Top. With no stored value, the default comes from the
        // "DescriptionsLayout" case of GetDefaultValue.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
            set { this.SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return this.GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        // Read through GetClassType. The default comes from the "SectionClass" case of
        // GetDefaultValue, so it follows whether Title is empty.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        // Resolves the reference against the designer's model and returns null when the reference
        // is unset or the object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get
            {
                return BasedOnSDT != null ? (BasedOnSDT.GetKBObject(this.FormDesignerPart.Model)) as SDT : null;
            }
        }

        // An empty level means this node owns its SDT variable (see GetLevelSDT and
        // GenerateLoadSDTHelperCode). A non-empty level makes the node take its SDT from an
        // enclosing grid or section.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion
        #region Events

        #region IsVisibleProperty
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "StartCollapsed":
                    // StartCollapsed only makes sense for a titled, collapsible section built by
                    // the LanviRa generator. Each check removes it from the grid as soon as
                    // a precondition fails, even if a stored value remains.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                        return false;
                    if (String.IsNullOrEmpty(this.Title))
                        return false;
                    return Collapsible;
                // The icon and collapse switch apply only to the LanviRa generator and only when a
                // title exists to carry them.
                case "IconImage":
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LanviRa)
                        return false;
                    return !String.IsNullOrEmpty(Title);
                // Section class and responsive sizes feed only the responsive output of
                // GetAbstractWebForm, so they show only for LanviRa.
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRa;
                // Align is used only by the classic table output in GetWebForm, so it shows only
                // for the Classic generator.
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Inside a FreeStyleSectionNode the SDT properties appear only once BasedOnSDT
                    // is already set. Elsewhere they are always shown.
                    if (this.Parent is FreeStyleSectionNode)
                        return (this.BasedOnSDT != null);
                    return true;
            }

            // Any property not named above is always visible.
            return true;
        }
        #endregion
        #region GetDefaultValue
        // Returns true only when a non-null default was produced. A property name with no case
        // here throws instead of returning false, so every property that declares a default-value
        // resolver needs a matching case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    // Example: with LayoutSlotName "" the settings' DescriptionsLayout is used.
                    // With "Main", the value comes from the layout slot named "Main", or is "Top"
                    // when that slot is missing.
                    if (String.IsNullOrEmpty(this.LayoutSlotName))
                        value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "Align":
                    // A summary section inside a grid or multiple selection defaults to Right.
                    // Every other placement defaults to Left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "SectionClass":
                    // The designer settings hold two class names, and whether Title is empty
                    // decides which one becomes the ClassType for this model.
                    if (!String.IsNullOrEmpty(Title))
                        value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
                    else
                        value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }
        // Looks in the nearest LayoutContentNode ancestor's layout definition for the first
        // attributes slot whose InternalName equals LayoutSlotName. If none matches, it returns
        // "Top".
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutAtts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
                                                        .GetChildrenByType<LayoutDefinitionAttributesNode>()
                                                        .FirstOrDefault(delegate (LayoutDefinitionAttributesNode atts) { return atts.InternalName == this.LayoutSlotName; });

            return layoutAtts == null ? "Top" : layoutAtts.DefaultDescriptionsLayout;
        }
        #endregion

        #region GetRowsCells
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region GetWebForm
        // Classic output is one table. When Title is set, a first row holds the title text block
        // with class "TextBlock_Subtitle", and a second row always holds the section content.
        // Example: Align Right with Title "Data" gives align="right" and two rows.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> attributes = new Dictionary<string, object>();

            // Left adds no align attribute at all, so the table keeps its default alignment.
            if (this.Align == AlignEnum.Center)
                attributes.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                attributes.Add("align", "right");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, attributes));

            if (!String.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                string title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(title);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            // The helper appends the child controls straight into this builder through the ref
            // parameter, between the row tags written around it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());


            return sb.ToString();
        }
        #endregion
        #region GetAbstractWebForm
        // Responsive output is wrapped by the card component helper's start and end pieces, with
        // the attributes table generated in between.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            string tableName = (string)this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

            // The table gets the "LanviRaTable_TabularContentContainer" class and this node's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }
        #endregion
        #region ControlResponsiveTable_ContainerNode
        // This and the following Control accessors return the resolved control name for one of the
        // ids declared on the class, so callers do not need the raw ids.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion
        #region ControlTitleCell
        public string ControlTitleCell()
        {
            return (string)this.GetControlNameFromId("TitleCell");
        }
        #endregion

        #region ControlTitleContainerTable
        public string ControlTitleContainerTable()
        {
            return (string)GetControlNameFromId("TitleContainerTable");
        }
        #endregion

        #region ControlIcon
        public string ControlIcon()
        {
            return (string)GetControlNameFromId("Icon");
        }
        #endregion

        #region ControlTitleTextBlock
        public string ControlTitleTextBlock()
        {
            return (string)GetControlNameFromId("TitleTextblock");
        }
        #endregion

        #region ControlCollapsibleImageContainer
        public string ControlCollapsibleImageContainer()
        {
            return (string)GetControlNameFromId("CollapsibleImageContainer");
        }
        #endregion

        #region ControlCollapsibleImage
        public string ControlCollapsibleImage()
        {
            return (string)GetControlNameFromId("CollapsibleImage");
        }
        #endregion

        #region ControlAttributesContainerTable
        public string ControlAttributesContainerTable()
        {
            return (string)GetControlNameFromId("AttributesContainerTable");
        }
        #endregion


        #region EventToggleSubroutine
        // Returns the resolved name of the toggle subroutine declared as "ToggleSubroutine".
        public string EventToggleSubroutine()
        {
            return (string)GetEventNameFromId("ToggleSubroutine");
        }
        #endregion

        #region GetCollapsibleOpenImage
        // The open and collapsed images come from the designer settings, not from the node, so
        // every attributes section in the design uses the same pair.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return (KBObjectReference)((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
        }
        #endregion

        #region GetCollapsibleCollapsedImage
        public KBObjectReference GetCollapsibleCollapsedImage()
        {

            return (KBObjectReference)((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }
        #endregion
        #region GetIconThemeClass
        // Theme class names for the icon and the collapsed container are also shared settings,
        // read as strings.
        public string GetIconThemeClass()
        {
            return (string)((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
        }
        #endregion
        #region GetCollapsedContainerThemeClass
        public string GetCollapsedContainerThemeClass()
        {
            return (string)((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
        }
        #endregion
        #region GetComponentThemeClass
        // Goes through the SectionClass getter, so an unset value yields the Title-dependent
        // default.
        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }
        #endregion
        #region ApplyTransformation
        // Renders the abstract form, parses it as XML and keeps only the root element's inner XML,
        // dropping the wrapper. It then fills every node that the slot's XPath selects. The
        // rendered text must be one well-formed XML element for LoadXml to succeed.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string webForm = (string)xmlDoc.DocumentElement.InnerXml;
            // A child of layoutNode whose InternalName equals LayoutSlotName must exist and be a
            // LayoutDefinitionAttributesNode, because its XPath expression is read
            // unconditionally.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(delegate (BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; });

            foreach (XmlNode item in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                // Each matched node is renamed to this section's responsive container name, and
                // then its content is replaced by the rendered section.
                WebLayoutHelper.SetProperty(item, "controlName", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                item.InnerXml = webForm;
            }
        }
        #endregion
        #region ApplyTransformationToHtmlForm
        // Works the same way as ApplyTransformation for the HTML form. It uses the classic
        // GetWebForm output, the slot's HTML XPath expression and the "id" attribute instead of
        // "controlName".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string webForm = (string)xmlDoc.DocumentElement.InnerXml;
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(delegate (BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; });

            foreach (XmlNode item in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(item, "id", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                item.InnerXml = webForm;
            }
        }
        #endregion

        #region AddControlsToTransformationMap
        // Maps the slot's "Action" control name to this section's container name, replacing any
        // earlier entry for that key. The variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(delegate (BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; });
            controlNameMap[atts.GetControlNameFromId("Action")] = (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IVariablesGenerator
        #region GetVariables
        // Yields one variable, bound to the "SDTVariable" id, only when BasedOnSDT is set. This
        // happens even when a BasedOnSDTLevel is given. Without an SDT it yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varsPart);
                // The variable's custom type is taken from the resolved SDT object with no
                // database type.
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, Jalnora.Genexus.Common.eDBType.GX_NONE));
                FormVariable formVariable = new FormVariable(variable, "SDTVariable");
                yield return formVariable;
            }
        }
        #endregion
        #endregion

        #region IMethodsGenerator
        #region GenerateLoadSDTHelperCode
        // Produces load code only for a section that owns its SDT, which means BasedOnSDT is set
        // and BasedOnSDTLevel is empty. The output is a single comment line naming the SDT
        // variable. Every other case returns null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }
        #endregion
        #region GetMethodParameters
        // No generated method of this node takes parameters, and user-edited parameters are never
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        #endregion
        #region KeepUserParameters
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion
        #region GenerateToggleSubroutineCode
        // Toggle code, initialization code and click handlers all delegate to
        // CardComponentGeneratorHelper, which receives this node and its designer part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }
        #endregion
        #region AppendInitializationCode
        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }
        #endregion
        #region GenerateTitleClickEvent
        // One implementation serves both the collapse-image click and the title click, so both
        // generate identical event code.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }
        #endregion
        #endregion

        #region Helpers

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }
        // Finds which SDT variable or expression this section's fields hang from. A section that
        // owns its SDT returns its own variable. Otherwise it asks the nearest SDT-bearing
        // ancestor: a grid answers with GetMainSDT and a parent section recurses. Example: a
        // nested section with level "Items" inside a root SDT section returns the parent's
        // variable name.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();

            BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

            if (parent is BaseGridNode)
                return ((BaseGridNode)parent).GetMainSDT();

            if (parent is AttributesNode)
                return ((AttributesNode)parent).GetLevelSDT();

            // Throws when no ancestor SDT node is a grid or a section, naming this node and the
            // SDT element it targets.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }
        #endregion
        #region GetHelpPageId
        public override int GetHelpPageId()
        {
            // The help page id depends only on whether the parent is a grid node.
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }
        // Appends one child per candidate, in list order, without clearing existing children. Each
        // child's Visible is copied from VisibleDefault, and an empty list adds nothing.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    // Without an SDT, useAttributes chooses between an attribute node that
                    // references the candidate's BasedOn key and a variable node based on it.
                    if (useAttributes)
                    {
                        AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
                        node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        node.Visible = att.VisibleDefault;
                        this.AddNewChild(node);
                    }
                    else
                    {
                        VariableNode node = new VariableNode(this, this.FormDesignerPart);
                        node.BasedOn = att.BasedOn;
                        node.Visible = att.VisibleDefault;
                        this.AddNewChild(node);
                    }

                }
                else
                {
                    // With an SDT, each candidate becomes an SDT field node matched only by the
                    // candidate's Name.
                    SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
                    node.Field = att.Name;
                    node.Visible = att.VisibleDefault;
                    this.AddNewChild(node);
                }

            }
        }
        #endregion
    }
    #endregion
}
