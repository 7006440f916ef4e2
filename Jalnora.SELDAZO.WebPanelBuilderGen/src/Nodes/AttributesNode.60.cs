/*
 * Models one attributes section in a web panel designer tree. It declares which child node kinds
 * it accepts, exposes designer properties with visibility and default-value rules, and renders
 * itself in two ways: as an HTML table through GetWebForm, or as an abstract responsive form
 * through the card-component helper. When the section fills a layout slot, the ApplyTransformation
 * methods render that form, parse it as XML and inject its inner content into each node the slot's
 * XPath matches. When BasedOnSDT is set, the section emits a private SDT variable, accepts SDT
 * field children and serves as the SDT level that nested nodes resolve through GetLevelSDT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The Get*NameFromId and GetVariableNameFromId calls below look up these declarations by their
    // first argument. For example, ControlTitleTextBlock asks for "TitleTextblock", whose template
    // is "TextBlock_Attributes_{InternalName}".
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [ControlDef("CollapsibleImage", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Fixed, "'U_LoadSDT({InternalName})'", true)]
    [ControlDef("Icon", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Hidden, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Generated_Other, ControlVisibilityType_Enum.Hidden, "TitleCell_Attributes_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
         INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty,
         IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // The fixed list is offered in every state; only the SDT-related child kinds at the end
        // depend on the node's current properties.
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

            // A section bound to its own SDT accepts SDT field nodes and nested attributes
            // sections, and GetLevelSDT in those nested sections can resolve back to this node.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode
                && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                // Without its own SDT, SDT fields are still allowed when the grandparent is a
                // free-style grid with a GridSDT, but nested AttributesNode children are not
                // offered in that case.
                yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Inside a grid or multiple selection the caption is always "Summary", whatever
                // the base caption would be.
                if ((Parent is BaseGridNode) || (Parent is MultipleSelectionNode))
                    return "Summary";

                return base.InternalCaption;
            }
        }

        // The commands are offered in the order they are yielded: grid commands first, then
        // attribute commands, then the SDT and multiple-selection commands.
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

        // An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty,
        // drops the title row from GetWebForm, and selects the without-title default class for
        // SectionClass.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }



        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only slot name. When it is empty the section is treated as outside any layout slot,
        // and DescriptionsLayout falls back to the designer settings.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // The allowed values are Left and Top. When a layout slot is named, the default comes from
        // that slot's definition.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        // Setting this property changes the accepted child types, makes GetVariables yield the SDT
        // variable, and makes the load subroutine and GetLevelSDT use this node's own variable.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [System.ComponentModel.Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        // Most rules depend on the root element's generator mode, so the root is expected to be a
        // WebFormNode. Inline mode shows the responsive and card options, and HTML mode shows
        // Align.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SectionClass":
                case "ResponsiveSizes":
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Inline;

                case "Align":
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.HTML;

                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a free-style section, the SDT properties appear only once BasedOnSDT
                    // already holds a value; while it is null, both stay hidden there.
                    if (this.Parent is FreeStyleSectionNode)
                        return this.BasedOnSDT != null;
                    return true;

                case "IconImage":
                case "Collapsible":
                    // The icon and collapse options apply only to a titled section in inline mode.
                    // StartCollapsed additionally requires Collapsible to be true.
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Inline && !String.IsNullOrEmpty(Title);

                case "StartCollapsed":
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Inline && !String.IsNullOrEmpty(Title) && Collapsible;
            }

            // Any property not listed above is always visible.
            return true;
        }
        // Returns true only when a non-null default was produced. A property without a resolver
        // case throws instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "SectionClass":
                    // For example, when Title is "" the default class comes from
                    // AttributesSectionWithoutTitleDefaultClass. Any non-empty title switches it
                    // to AttributesSectionWithTitleDefaultClass.
                    if (String.IsNullOrEmpty(Title))
                        value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    else
                        value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "Align":
                    // Summary sections inside grids or multiple selections default to right
                    // alignment; everywhere else they default to left.
                    if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // Outside a layout slot, the designer-wide setting applies. Inside one, the
                    // slot's own default is used through GetDescriptionsLayoutFromLayoutObject.
                    if (String.IsNullOrEmpty(this.LayoutSlotName))
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                default:
                    throw new Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        // Searches the layout definition of the nearest enclosing LayoutContentNode for an
        // attributes slot whose InternalName equals LayoutSlotName, and returns "Top" when no slot
        // matches.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            var actions = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (actions == null)
                return "Top";
            return actions.DefaultDescriptionsLayout;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region IWebFormGenerator Members

        // Builds a one-column HTML table with an optional title row holding a subtitle text block,
        // followed by one row that holds the generated child content.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> tableProps = new Dictionary<string, object>();

            //Set the align attribute
            if (Align == AlignEnum.Center)
                tableProps.Add("align", "center");
            else if (Align == AlignEnum.Right)
                tableProps.Add("align", "right");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, tableProps));

            if (!String.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string titleCtrl = (string)this.GetControlNameFromId("TitleTextblock");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(titleCtrl, "TextBlock_Subtitle", this.Title));
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            // The StringBuilder is passed by reference so that the helper appends the children's
            // markup between the surrounding TD tags.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        // Produces the responsive form wrapped in the card-component start and end markup;
        // ApplyTransformation parses this string as XML.
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            string cell = (string)this.GetControlNameFromId("AttributesContainerTable");

            ((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(cell);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(cell, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref sb, webFormPart);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }
        #endregion

        #region ControlName
        // These wrappers return the generated control names for the ControlDef ids declared on the
        // class, for use by helpers such as the card-component generator.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return (string)this.GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return (string)this.GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return (string)this.GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return (string)this.GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)this.GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return (string)this.GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return (string)this.GetControlNameFromId("AttributesContainerTable");
        }
        #endregion

        #region EventName

        public string EventToggleSubroutine()
        {
            return (string)this.GetEventNameFromId("ToggleSubroutine");
        }
        #endregion

        #region ICardComponent Members

        // The collapse images and the icon and collapsed classes come from the shared designer
        // settings, so every attributes section gets the same values. Only GetComponentThemeClass
        // varies per node, through SectionClass.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                AttributesCollapsedClass;
        }

        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        // Renders the abstract form, parses it, and keeps only the root element's inner XML, which
        // discards the wrapper element. Each node that the slot's XPath selects then gets
        // controlName set to the responsive container name, and its content replaced. Expects a
        // slot named LayoutSlotName to exist under layoutNode, and the generated form to be
        // well-formed XML with a single root.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument buff = new XmlDocument();
            buff.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string controlContent = buff.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault
                (n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = controlContent;
            }
        }

        // This is the HTML counterpart of ApplyTransformation. It renders GetWebForm instead of
        // the abstract form, uses the slot's HTML XPath, and sets the "id" attribute rather than
        // controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string controlContent;

            XmlDocument buff = new XmlDocument();
            buff.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            controlContent = buff.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault
                    (n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = controlContent;
            }
        }

        // Maps the slot's "Action" control name to this section's responsive container name. The
        // indexer overwrites any earlier entry for that key, and the variable maps are left
        // unchanged.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, 
            Dictionary<string, string> controlNameMap, 
            Dictionary<string, string> variableNameMap, 
            Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault
                (n => n.InternalName == this.LayoutSlotName);

            controlNameMap[attributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region Generator
        // Yields at most one variable, and only when BasedOnSDT is set. The "SDTVariable" id ties
        // it to the VariableDef, whose template is "{InternalName}_SDT", and its custom type is
        // built from the referenced SDT object.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                v.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));

                yield return new FormVariable(v, "SDTVariable");
            }
        }

        // Only a section bound to an SDT with an empty level gets placeholder text in its load
        // subroutine. Every other case returns null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }


        // No section method declares parameters, and no user-written parameters are kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The toggle subroutine body, the initialization code and the click events are all
        // produced by CardComponentGeneratorHelper, with this node and its designer part as input.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, (this).FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, (this).FormDesignerPart);
        }

        // The title text block click and the collapse image click share one generated event body.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, (this).FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        // When this section is bound to an SDT with an empty level, its own variable is the
        // answer. Otherwise the nearest SDT node above is located: a grid returns its main SDT,
        // and another attributes section is asked recursively. For example, if B has no SDT and
        // GetParentSDTNode returns section A, which is bound with an empty level, the result is
        // A's variable. A set BasedOnSDT with a non-empty BasedOnSDTLevel also falls through to
        // the parent lookup.
        internal string GetLevelSDT()
        {
            if ((this.BasedOnSDT != null) && (String.IsNullOrEmpty(this.BasedOnSDTLevel)))
                return this.BasedOnSDTVariableName();

            BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
            if (parentSDTNode == null)
                throw new Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));

            if (parentSDTNode is BaseGridNode)
                return (string)((BaseGridNode)parentSDTNode).GetMainSDT();

            if (parentSDTNode is AttributesNode)
                return (string)((AttributesNode)parentSDTNode).GetLevelSDT();

            // This is reached when the parent SDT node is neither a grid nor an attributes
            // section, and it throws the same message as the not-found case.
            throw new Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        #endregion

        public override int GetHelpPageId()
        {
            // The help page depends only on whether the section sits directly inside a grid.
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        #region Layout

        // Adds one child per candidate, in list order; an empty list adds nothing. An SDT-bound
        // section adds SDT field nodes keyed by the candidate's Name. Otherwise the candidate
        // becomes an attribute node or a variable node based on its BasedOn, depending on
        // useAttributes, and in every branch the candidate's VisibleDefault is copied to the
        // child.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attNode.Visible = att.VisibleDefault;

                        this.AddNewChild(attNode);
                    }
                    else
                    {
                        VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
                        varNode.BasedOn = att.BasedOn;
                        varNode.Visible = att.VisibleDefault;

                        this.AddNewChild(varNode);
                    }
                }
                else
                {
                    SDTVariableNode sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtVarNode.Field = att.Name;
                    sdtVarNode.Visible = att.VisibleDefault;

                    this.AddNewChild(sdtVarNode);
                }
            }
        }

        #endregion
    }
}
