/*
 * Defines a web panel designer node for a section of attributes, variables and other controls,
 * with an optional title, icon and collapsible header. Its design properties are stored through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which
 * properties show and what they default to, mostly from the root form's generator and from Title.
 * GetWebForm builds a plain table form and GetAbstractWebForm builds a responsive one. The
 * ApplyTransformation methods parse that output and insert it into a layout definition at the slot
 * named by LayoutSlotName. Setting BasedOnSDT changes which children are allowed, adds an
 * SDT-typed variable and enables the SDT load stub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework.Resolvers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef id declared here is the id later passed to
    // GetControlNameFromId, GetVariableNameFromId or GetEventNameFromId, and each name template
    // embeds {InternalName}, so renaming an id here breaks every lookup below that uses it.
    [NodeDefinition("Attributes",false,"LanviRa.Resources.Icons, Attributes",typeof(LanviRa.Resources.Icons),InternalNameVisible=true, InternalNameDescription="Name",CaptionProperties="Title")]
    [ControlDef("Icon", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "Icon_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.User, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.User, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.HTML, ControlVisibilityType_Enum.User, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.User, "{InternalName}_SDT", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.User, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.User, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'U_LoadSDT({InternalName})'", true)]
    public class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// The first group of child types is always allowed. SDT field children are added only when
        /// this section, or the grid two levels up, is tied to an SDT.
        /// </summary>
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

            // A section based on an SDT may hold SDT field nodes and nested AttributesNode
            // sections, which GetLevelSDT walks up through to find the owning SDT variable.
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


        /// <summary>
        /// Under a grid or multiple selection node the section is captioned "Summary", the same
        /// parents for which GetDefaultValue right-aligns it.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }

                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Yields the commands offered for this node in the order listed: grids from transaction,
        /// data provider or SDT, attributes from the same three sources, then an SDT and a multiple
        /// selection.
        /// </summary>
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

        #region Design Properties
        /// <summary>
        /// An empty Title hides IconImage, Collapsible and StartCollapsed, selects the untitled
        /// default SectionClass, and drops the title row from GetWebForm.
        /// </summary>
        [SerializeProperty]
        [NodePropertyDefinition(),DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Visibility is decided in IsVisibleProperty, which shows the icon only under the
        /// GridBuilder generator and only when Title is not empty.
        /// </summary>
        [NodePropertyDefinition()]
        [SerializeProperty]
        [Description("Icon")]
        [BaseDesignerNodeVisibleResolver ("Title" )]
        [KBObjectReferenceSettings( typeof( Jalnora.Genexus.Common.Objects.Image ) )]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }


        [NodePropertyDefinition()]
        [SerializeProperty]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// Shown only when Title is set and Collapsible is true, matching the two names in the
        /// resolver string.
        /// </summary>
        [NodePropertyDefinition()]
        [SerializeProperty]
        [BaseDesignerNodeVisibleResolver(@"Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }


        /// <summary>
        /// Read-only name of the slot in the layout definition that this section fills. When empty,
        /// DescriptionsLayout defaults from the designer settings. When set, it selects the
        /// LayoutDefinitionAttributesNode that the transformation methods and
        /// GetDescriptionsLayoutFromLayoutObject look up.
        /// </summary>
        [NodePropertyDefinition()]
		[SerializeProperty]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }


        [NodePropertyDefinition(Values="{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[SerializeProperty]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// GetWebForm adds an align attribute only for Center and Right, so Auto and Left produce
        /// the same table.
        /// </summary>
        public enum AlignEnum { Auto, Left, Right, Center };
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[SerializeProperty]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        /// <summary>
        /// The getter goes through GetClassType. The default comes from GetDefaultValue, which
        /// picks one of two settings classes by whether Title is empty.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("Title")]
		[SerializeProperty]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        /// <summary>
        /// When set, GetSupportChildsTypes allows SDT field children, GetVariables emits the SDT
        /// variable, and InferAttributesContentFromAttributes adds SDTVariableNode children.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition()]
		[SerializeProperty]
        [Category("SDT"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// An empty level on a node with BasedOnSDT makes that node the owner of the SDT variable
        /// in GetLevelSDT and GenerateLoadSDTHelperCode. A non-empty level defers to the parent SDT
        /// node.
        /// </summary>
        [NodePropertyDefinition()]
		[SerializeProperty]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition()]
		[SerializeProperty]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        /// <summary>
        /// Properties not listed here are always visible. The listed ones depend on the root
        /// WebFormNode's generator and, for the header options, on Title and Collapsible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDTLevel":
                case "BasedOnSDT":
                    // Inside a FreeStyleSectionNode the SDT properties stay hidden unless
                    // BasedOnSDT already holds a value, so an existing setting can still be seen.
                    return !(this.Parent is FreeStyleSectionNode) || BasedOnSDT != null;
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GridBuilder)
                        return !string.IsNullOrEmpty(Title);
                    return false;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GridBuilder;
                case "Align":
                    // Align is the only case visible solely outside GridBuilder. SectionClass and
                    // ResponsiveSizes are its GridBuilder counterparts.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GridBuilder;
                case "IconImage":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GridBuilder)
                        return !string.IsNullOrEmpty(Title);
                    return false;
                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GridBuilder)
                        return !string.IsNullOrEmpty(Title) && Collapsible;
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Any property name not handled
        /// here throws, so each property with a default resolver attribute needs a case.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "DescriptionsLayout":
                    // With no layout slot, the section follows the form-wide setting. Inside a
                    // layout slot, it takes the slot's own default.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                    {
                        WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settingsProperties.DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Align":
                    // Example: a section whose parent is a BaseGridNode defaults to Right; one
                    // directly in a form defaults to Left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    {
                        value = AttributesNode.AlignEnum.Right;
                        break;
                    }

                    value = AttributesNode.AlignEnum.Left;
                    break;
                case "SectionClass":
                    if (string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        /// <summary>
        /// Finds the first LayoutDefinitionAttributesNode under the enclosing LayoutContentNode
        /// whose InternalName equals LayoutSlotName. If no slot matches, it falls back to "Top",
        /// one of the two values DescriptionsLayout allows.
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (atts == null)
                return "Top";
            return atts.DefaultDescriptionsLayout;
        }

        #region Controls ID's
        /// <summary>
        /// Row and cell layout is computed entirely by WebFormHelper from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region GENERATOR
        /// <summary>
        /// Builds one table. Example: Title "Customer" with Align Right gives a table with
        /// align=right, a first row holding the title text block with class TextBlock_Subtitle, and
        /// a second row with the generated attributes. ApplyTransformationToHtmlForm parses this
        /// with LoadXml, so the result must remain a single well-formed root element.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributesTableCellProperties = new Dictionary<string, object>();

            if (this.Align == AttributesNode.AlignEnum.Center)
            {
                attributesTableCellProperties.Add("align", "center");
            }
			else if (this.Align == AttributesNode.AlignEnum.Right)
            {
                attributesTableCellProperties.Add("align", "right");
            }

            // BeginTable receives the cell properties, so the alignment set above applies to the
            // whole section table.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attributesTableCellProperties));

            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(title);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// The responsive form is wrapped by CardComponentGeneratorHelper's start and end. Before
        /// the attributes are generated, the container table's control name is added to the root
        /// form's NonDeletableTables, which happens again each time this method runs, including
        /// from ApplyTransformation.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            string attributesContainerTable = base.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesContainerTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesContainerTable, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref sb, webFormPart);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }
        #endregion GENERATOR

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// These accessors map the ControlDef ids above to this node's concrete control and event
        /// names for the IDynamicLayoutContentNode members.
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return this.GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return this.GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return this.GetControlNameFromId("Icon");
        }
        public string ControlTitleTextBlock()
        {
            return this.GetControlNameFromId("TitleTextblock");
        }
        public string ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return this.GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }

        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }


        /// <summary>
        /// The open and collapsed images and the theme classes come from the shared designer
        /// settings, so every AttributesNode in the form gets the same values.
        /// </summary>
        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleOpenImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }
        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleCollapsedImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        /// <summary>
        /// Uses SectionClass, so an unset class yields the Title-dependent default.
        /// </summary>
        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        #endregion

        #region IDynamicLayoutNode Members

        /// <summary>
        /// Parses the responsive form and keeps only the root's inner XML, dropping the outer
        /// wrapper element. It then finds the slot whose InternalName equals LayoutSlotName, which
        /// must exist among layoutNode's children as a LayoutDefinitionAttributesNode. Every XML
        /// node matched by that slot's XPath gets this section's container as controlName and has
        /// its contents replaced.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument controlDefinitionDoc = new XmlDocument();
            controlDefinitionDoc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string controlHtml = controlDefinitionDoc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode x in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                x.SetProperty("controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                x.InnerXml = controlHtml;
            }
        }

        /// <summary>
        /// Same steps as ApplyTransformation, but for the plain HTML form. It uses GetWebForm, the
        /// slot's HTML XPath expression, and sets the matched elements' id rather than controlName.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument controlDefinitionDoc = new XmlDocument();
            controlDefinitionDoc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string htmlToSet = controlDefinitionDoc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode x in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                x.SetProperty("id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                x.InnerXml = htmlToSet;
            }
        }
        /// <summary>
        /// The indexer assignment overwrites any earlier mapping, so the layout slot's "Action"
        /// control name always resolves to this section's responsive container.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            controlNameMap[atts.GetControlNameFromId("Action")] = base.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region GENERATOR : VARIABLES
        /// <summary>
        /// Yields exactly one variable when BasedOnSDT is set and none otherwise. The variable is
        /// typed from the referenced SDT with an undefined database type and is tagged
        /// "SDTVariable", matching the VariableDef id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Jalnora.Genexus.Common.Variable v
                    = new Jalnora.Genexus.Common.Variable(varsPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject((this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
                v.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.UNDEFINED));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        #endregion GENERATOR : VARIABLES

        #region GENERATOR : Control importance

        /// <summary>
        /// Only a BaseGridNode parent changes the help page. A MultipleSelectionNode parent, unlike
        /// in InternalCaption and Align, does not.
        /// </summary>
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            return 19925;
        }

        #endregion

        /// <summary>
        /// Adds one child per candidate, in list order; an empty list adds nothing. SDT-based
        /// sections take SDTVariableNode children keyed by the candidate's Name. Otherwise,
        /// useAttributes chooses between AttributeNode children referencing the attribute's key and
        /// VariableNode children based on it. Each child keeps the candidate's default visibility.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (var att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode n = new AttributeNode(this, this.FormDesignerPart);
                        n.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        n.Visible = att.VisibleDefault;
                        this.AddNewChild(n);
                    }
                    else
                    {
                        VariableNode n = new VariableNode(this, this.FormDesignerPart);
                        n.BasedOn = att.BasedOn;
                        n.Visible = att.VisibleDefault;
                        this.AddNewChild(n);
                    }
                }
                else
                {
                    SDTVariableNode n = new SDTVariableNode(this, this.FormDesignerPart);
                    n.Field = att.Name;
                    n.Visible = att.VisibleDefault;
                    this.AddNewChild(n);
                }
            }
        }

        #region EventHandlers

        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Only the node that owns the SDT variable, with BasedOnSDT set and no level, produces
            // code. Returning null leaves the subroutine without generated content.
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return null;
            }

            // Produces only a comment line naming the variable, e.g. "// Load content in SDT "
            // followed by the name from BasedOnSDTVariableName.
            return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        /// <summary>
        /// No method of this node takes generated parameters, and user-edited parameters are not
        /// kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        
        /// <summary>
        /// The toggle subroutine, initialization code and click events are all generated by
        /// CardComponentGeneratorHelper from this node and its designer part.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        /// <summary>
        /// Both the title click and the collapse image click use this same generator, so the two
        /// events get identical generated code.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }
        
        #endregion

        #region Internal

        /// <summary>
        /// Resolves the VariableDef id "SDTVariable", the same id GetVariables tags its variable
        /// with.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region Internal

        /// <summary>
        /// Returns the SDT expression this section reads from. A node with BasedOnSDT and an empty
        /// level returns its own variable name. Otherwise it asks the nearest SDT parent: a grid
        /// answers with its main SDT, and a section recurses. Example: a nested section with level
        /// "Items" under a section whose BasedOnSDT is set with an empty level returns the outer
        /// section's variable name. It throws when the parent SDT node is neither kind.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode n = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (n is BaseGridNode)
            {
                return ((BaseGridNode)n).GetMainSDT();
            }
            else if (n is AttributesNode)
            {
                return ((AttributesNode)n).GetLevelSDT();
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }
        #endregion
    }
}
