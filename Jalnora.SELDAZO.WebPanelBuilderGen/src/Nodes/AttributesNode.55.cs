/*
 * Defines a web panel designer node for a section of attributes. It declares which child nodes the
 * section accepts and exposes editable properties whose visibility and defaults depend on the form
 * generator kind, the title, the parent and the layout slot. It emits form markup for two
 * generators: an HTML table layout (GetWebForm) and an abstract responsive card layout
 * (GetAbstractWebForm). When the section fills a layout content slot, that markup is parsed as XML
 * and injected into the nodes that the slot's XPath expressions select. When BasedOnSDT is set,
 * the section declares an SDT-typed variable, accepts nested SDT children and resolves its SDT
 * level through its parents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs an id with a name pattern that contains the
    // {InternalName} placeholder. The Control*, Event* and BasedOnSDTVariableName accessors below
    // look up those ids through GetControlNameFromId, GetEventNameFromId and
    // GetVariableNameFromId.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TitleCell_Attributes_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Always, "{InternalName}_SDT", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "CollapsibleImage_{InternalName}.Click", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // Because this is an iterator, the BasedOnSDT and parent checks run on every enumeration,
        // so the allowed children follow the current property values rather than the values at
        // creation time.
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
            // An SDT-based section may hold SDT field nodes and nested sections. A section without
            // its own SDT gets SDT field nodes only when its grandparent is a free-style grid with
            // GridSDT set, and it never gets nested sections that way.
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

        // Inside a grid or multiple selection, the section serves as the row summary, so it shows
        // the fixed caption "Summary" instead of the base caption.
        public override string InternalCaption
        {
            get
            {
                if(Parent is BaseGridNode || Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }
                else
                {
                    return base.InternalCaption;
                }
            }
        }

        // Offers the same eight add commands on every call, each as a new instance, whatever the
        // section already contains.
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

        // A non-empty Title does three things: it makes IconImage, Collapsible and StartCollapsed
        // visible, it selects the "with title" SectionClass default, and it adds a title row in
        // the HTML form.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Image))]
        [Description("Icon")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // Shown only when Title is non-empty and Collapsible is true, and only under the abstract
        // generator (see IsVisibleProperty).
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only in the grid; it is matched against the InternalName of a layout definition
        // attributes node. While it is empty, DescriptionsLayout falls back to the designer
        // settings.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Accepts Left or Top. Its default is recomputed on parent changes through
        // GetDefaultValue.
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

        // The getter goes through GetClassType instead of the raw property bag; the default
        // depends on whether Title is set.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        // Empty together with a set BasedOnSDT marks a top-level SDT section, which supplies its
        // own SDT variable in GetLevelSDT and gets the load stub in GenerateLoadSDTHelperCode.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // The generator kind is read from the root WebFormNode of the form designer part, so one
        // section can show different properties depending on the form's generator setting.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IconImage":
                case "Collapsible":
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !string.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a FreeStyleSectionNode, the SDT properties appear only once BasedOnSDT
                    // has a value; under any other parent they are always shown.
                    return this.Parent is FreeStyleSectionNode ? this.BasedOnSDT != null : true;
                case "Align":
                    // Align only affects the HTML table output, while SectionClass and
                    // ResponsiveSizes only affect the abstract output, so each is hidden under the
                    // other generator.
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                default:
                    return true;
            }
        }

        // Returns true only when the resolved value is non-null. A property name with no case here
        // throws instead of returning false, so any new default-resolver attribute needs a
        // matching case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Align":
                    // Summaries inside grids or multiple selections default to right alignment;
                    // every other section defaults to left.
                    value = Parent is BaseGridNode || Parent is MultipleSelectionNode ? AlignEnum.Right : AlignEnum.Left;
                    break;
                case "SectionClass":
                    Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
                    // Chooses between the two default classes from the form's designer settings,
                    // depending on whether Title is empty.
                    if (!string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
                    }
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    // With no slot name the form-wide setting applies; inside a slot, the layout
                    // object's own default wins.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                    {
                        value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>().DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                default:
                    // Reached only for property names that have no case above.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // A null setting or layout value therefore reports that no default is available.
            return value != null;
        }


        // Searches the layout definition of the nearest LayoutContentNode ancestor for an
        // attributes node whose InternalName equals LayoutSlotName, and takes the first match. It
        // returns "Top" when no node matches.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutAtts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            return layoutAtts != null ? layoutAtts.DefaultDescriptionsLayout : "Top";
        }

        // Delegates to WebFormHelper, which computes the row and cell layout for this section.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Builds the HTML generator output: an outer table with one optional title row and one
        // content row. Only Center and Right add an align property; for example, Align Right
        // yields {"align":"right"}, while Left adds no property and leaves the table at its
        // default alignment.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder fs = new StringBuilder();
            var properties = new Dictionary<string, object>();

            if (Align == AlignEnum.Center)
            {
                properties.Add("align", "center");
            }
            else if (Align == AlignEnum.Right)
            {
                properties.Add("align", "right");
            }

            fs.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, properties));

            // The title row appears only for a non-empty Title. It uses the control name resolved
            // from the TitleTextblock id and the "TextBlock_Subtitle" class.
            if (!string.IsNullOrEmpty(Title))
            {
                fs.Append("<TR><TD>");
                fs.Append(WebForm.TextBlock(ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title));
                fs.Append("</TD></TR>");
            }

            // The content cell must be open before the helper appends the section's attributes
            // into the same builder, which it receives by ref, and it is closed right after.
            fs.Append("<TR><TD>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref fs, webFormPart);

            fs.Append("</TD></TR>");
            fs.Append(WebForm.EndTable());

            return fs.ToString();
        }

        // Builds the abstract generator output between the card start and end markup from
        // CardComponentGeneratorHelper. The content table name is resolved once, added to the root
        // form's NonDeletableTables, and then used as the name of the generated responsive table.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder fs = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(fs, this);
            string attributesControlName = ControlAttributesContainerTable();
            (((FormDesignerPart) FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(attributesControlName);
            // Passes the section's ResponsiveSizes and the fixed table class
            // "LanviRaTable_TabularContentContainer" to the responsive attribute generator.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesControlName, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref fs, webFormPart);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(fs);
            return fs.ToString();
        }

        // Each Control accessor resolves one of the ControlDef ids declared on the class into this
        // node's actual control name.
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

        // Resolves the ToggleSubroutine MethodDef id into the generated subroutine name.
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }

        // The open and collapsed images and the theme classes below come from the form's designer
        // settings, not from this node's properties.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
            return settings.AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
            return settings.AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
            return settings.AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
            return settings.AttributesCollapsedClass;
        }

        // Returns SectionClass as text, so when the property is unset this is the default class
        // chosen by GetDefaultValue.
        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        // Renders the abstract form, parses it as one XML document and keeps only the root's inner
        // XML, which drops the outer wrapper element. It requires a child of layoutNode whose
        // InternalName equals LayoutSlotName, and it casts that child to
        // LayoutDefinitionAttributesNode. Every node that the slot's XPath selects gets its
        // controlName set to the responsive container control name and receives the same copied
        // content.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            var xmlContent = xmlDocument.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode layoutAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            var xmlNodes = xml.SelectNodes(layoutAtts.AttributesTableXpathSearchExpression);
            foreach (XmlNode xmlNode in xmlNodes)
            {
                WebLayoutHelper.SetProperty(xmlNode, "controlName", this.ControlResponsiveTable_ContainerNode());
                xmlNode.InnerXml = xmlContent;
            }
        }

        // HTML counterpart of ApplyTransformation. It uses GetWebForm and the slot's HTML XPath
        // expression, and it sets the "id" property instead of "controlName".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            var xmlContent = xmlDocument.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode layoutAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            var xmlNodes = htmlForm.SelectNodes(layoutAtts.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode xmlNode in xmlNodes)
            {
                WebLayoutHelper.SetProperty(xmlNode, "id", this.ControlResponsiveTable_ContainerNode());
                xmlNode.InnerXml = xmlContent;
            }
        }

        // Maps the slot's "Action" control name to this section's responsive container control
        // name and replaces any earlier entry under that key. The variable maps are left
        // untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode layoutAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[layoutAtts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        // Yields one variable only when BasedOnSDT is set and yields nothing otherwise. The
        // variable is typed as that SDT and tied to the SDTVariable id declared on the class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varsPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        // Produces code only for a top-level SDT section, meaning BasedOnSDT is set and
        // BasedOnSDTLevel is empty. In that case it returns a comment line that names the SDT
        // variable; in every other case it returns null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return null;
            }

            return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        // The generated methods take no parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Toggle and initialization code come from the shared card helper, which receives this
        // node and its form designer part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(System.Text.StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // One implementer serves both the title click and the collapsible image click, so both
        // controls get the same generated event code.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Resolves which SDT expression this section's fields belong to. A top-level SDT section
        // answers with its own variable. Otherwise it walks to the parent SDT node: a grid answers
        // with its main SDT, and an attributes node recurses. For example, if section B has a
        // level set and its parent SDT node is section A, which has BasedOnSDT and no level, B
        // returns A's SDT variable name.
        internal string GetLevelSDT()
        {
            if (BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

            if (node is BaseGridNode)
            {
                return (node as BaseGridNode).GetMainSDT();
            }
            else if (node is AttributesNode)
            {
                return (node as AttributesNode).GetLevelSDT();
            }
            
            // Reached when the parent SDT node is neither a grid nor an attributes section.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        // Inside a grid the section gets a different help page id than it gets elsewhere.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            else
            {
                return 19925;
            }
        }

        /// <summary>
        /// Infer attributes and variables from the selected candidate attributes
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Adds one child per candidate, in list order, and an empty list adds nothing. An
            // SDT-based section always adds SDT field nodes and ignores useAttributes. Otherwise
            // useAttributes chooses between attribute nodes and variable nodes. Each child copies
            // the candidate's VisibleDefault.
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // Add attribute node in the grid
                        AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                        // Attribute nodes reference the candidate's underlying attribute by its
                        // object key.
                        attributeNode.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        attributeNode.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {

                        // Add variable node in the attributes section
                        VariableNode nextNode = new VariableNode(this, this.FormDesignerPart);
                        // Variable nodes take the candidate's BasedOn value directly, not its key.
                        nextNode.BasedOn = candidateAttribute.BasedOn;
                        nextNode.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(nextNode);
                    }
                }
                else
                {
                    // Add SDT node in the attributes section
                    SDTVariableNode sdtNode = new SDTVariableNode(this, this.FormDesignerPart);
                    // SDT field nodes are matched by the candidate's name, which therefore has to
                    // equal the SDT field name.
                    sdtNode.Field = candidateAttribute.Name;
                    sdtNode.Visible = candidateAttribute.VisibleDefault;
                    this.AddNewChild(sdtNode);
                }
            }
        }
    }
}
