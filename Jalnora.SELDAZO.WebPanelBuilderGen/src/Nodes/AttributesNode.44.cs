/*
 * A designer node for a form section that holds attributes, variables and nested layout elements,
 * and that turns its children into markup for two generators: a plain table form (GetWebForm, used
 * when the root generator is HTMLOutputForm) and a card-style responsive form
 * (GetAbstractWebForm). The class attributes declare the controls, the variable and the event or
 * subroutine methods that the node generates, and the private STR_ constants name them by id when
 * resolving final names. Properties live in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide which ones the designer shows and what they default to. When the node
 * sits in a layout slot, the ApplyTransformation methods render the markup and copy it into the
 * layout's XML. Setting BasedOnSDT adds an SDT-typed variable, allows SDT field children, and
 * makes GetLevelSDT return this node's own variable as the binding source for its fields.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Editors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.Common.Objects.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonCode;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Node.Helpers;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef first argument is an id that the STR_ constants
    // below repeat, and the fourth argument is the name template with {InternalName}, so renaming
    // either side breaks the GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId
    // lookups.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = true, InternalNameDescription = "Name")]
    //Controles
    [ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    //Variables
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
    //Metodos
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine , MethodVisibilityType_Enum.Private , "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // SDTVariableNode children are allowed only when this section has its own BasedOnSDT, or
        // when its grandparent is a FreeStyleGridNode with a GridSDT; a nested AttributesNode is
        // allowed only in the first case.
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

            // BasedOnSDT is checked first, so a section with its own SDT inside an SDT grid gets
            // the wider list, including nested AttributesNode.
            if (BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
        }

        // Under a grid or a multiple selection node the section is shown as "Summary" instead of
        // the base caption.
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode ||
                    this.Parent is MultipleSelectionNode)
                    return "Summary";
                return base.InternalCaption;
            }
        }

        // Commands offered on this node, in this order, to add grids, attribute sets, SDTs or a
        // multiple selection under the section.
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

        // Empty by default; a non-empty Title is what IsVisibleProperty requires before
        // Collapsible, StartCollapsed and IconImage are shown, and it picks which default
        // SectionClass applies.
        [NodePropertyDefinition, DefaultValue("")]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title"), DefaultValue(false) ]
        public bool Collapsible
        {
            get { return this.GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }

        // Shown only when Title is non-empty and Collapsible is true, as checked in
        // IsVisibleProperty.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title:Collapsible"), DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return this.GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only here; it matches the InternalName of a LayoutDefinitionAttributesNode in the
        // layout definition. Empty means the section is not in a layout slot, so
        // DescriptionsLayout falls back to the designer settings.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        // Restricted to Left or Top, with its default computed in GetDefaultValue from either the
        // settings or the layout slot.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DescriptionAttribute("Icon")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Elderen.Common.Objects.Image))]
        public Architecture.Common.Objects.KBObjectReference IconImage
        {
            get { return this.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver ("OnParentChange")]
        public AlignEnum Align
        {
            get { return this.GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        #region Magic strings
        // These ids must match the first arguments of the ControlDef, VariableDef and MethodDef
        // attributes on the class.
        private const string STR_TblResponsiveTable_ContainerNode = "ResponsiveTable_ContainerNode";
        private const string STR_ControlTitleContainerTable = "TitleContainerTable";
        private const string STR_ControlAttributesContainerTable = "AttributesContainerTable";
        private const string STR_ControlTitleTextBlock = "TitleTextblock";
        private const string STR_ControlIcon = "Icon";
        private const string STR_VarSDT = "SDTVariable";
        private const string STR_MethdUserSDT = "UserSDTLoad";
        private const string STR_ControlTitleCell = "TitleCell";
        private const string STR_MethodTitleClick = "TitleClick";
        private const string STR_EventToggleSubroutine = "ToggleSubroutine";
        private const string STR_ControlCollapsibleImage = "CollapsibleImage";
        private const string STR_ControlCollapsibleImageContainer = "CollapsibleImageContainer";
        #endregion //Magic Strings

        #region Responsive Attributes
        // Visible only for the AbstractFormKevlarWebPanel generator; its default comes from
        // WebFormHelper in GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver ("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver ("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        // The getter goes through GetClassType rather than the raw property bag; the default
        // depends on whether Title is set.
        [NodePropertyDefinition, Category("Appearance")]
        [BaseDesignerNodeVisibleResolver ("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver ("Title")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }
        #endregion //Responsive Attributes

        [NodePropertyDefinition, Category("SDT")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Elderen.Common.Objects.SDT))]
        [BaseDesignerNodeVisibleResolver ("OnParentChange")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference BasedOnSDT
        {
            get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        // Resolves the BasedOnSDT reference against the designer model. It is null when no SDT is
        // set or when the referenced object is not an SDT.
        public Jalnora.Elderen.Common.Objects.SDT BasedOnSdtObject
        {
            get { return this.BasedOnSDT == null ? null : this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Elderen.Common.Objects.SDT; }
        }
        
        // When this is empty and BasedOnSDT is set, the section binds to its own SDT variable.
        // When it is set, GetLevelSDT defers to the enclosing SDT node and
        // GenerateLoadSDTHelperCode emits nothing.
        [NodePropertyDefinition, Category("SDT")]
        [BaseDesignerNodeVisibleResolver ("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        // Decides property visibility mostly from the root form's generator. For example, with
        // AbstractFormKevlarWebPanel and Title "Data", Collapsible is shown but StartCollapsed
        // stays hidden until Collapsible is true. Under HTMLOutputForm only Align, of these
        // switched properties, is shown. Names not listed are always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractFormKevlarWebPanel
                            && !String.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractFormKevlarWebPanel
                            && !String.IsNullOrEmpty(Title)
                            && Collapsible;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Inside a FreeStyleSectionNode the SDT properties are shown only once
                    // BasedOnSDT already has a value.
                    if (this.Parent is FreeStyleSectionNode)
                        return BasedOnSDT != null;
                    return true;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractFormKevlarWebPanel;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLOutputForm;
                case "SectionClass":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractFormKevlarWebPanel;
            }

            return true;
        }

        // Returns true when a non-null default was produced. An unrecognised property name throws
        // WebPanelDesignerException naming the property and this node's Path, so every property
        // using a default-value resolver needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch(propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    // Outside a layout slot the designer settings decide; inside one, the matching
                    // layout definition node decides.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "Align":
                    // Center is never a default: the result is Right under a grid or multiple
                    // selection and Left elsewhere.
                    value = (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode) ? AlignEnum.Right : AlignEnum.Left;
                    break;
                case "SectionClass":
                    {
                        WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        // A titled section gets the settings' with-title class and an untitled one
                        // the without-title class; both are wrapped in a ClassType tied to the
                        // model.
                        if (!String.IsNullOrEmpty(Title))
                            value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
                        else
                            value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            }
            return value != null;
        }

        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Looks under the enclosing LayoutContentNode's layout definition for the attributes
            // slot whose InternalName equals LayoutSlotName; when no slot matches, "Top" is
            // returned.
            LayoutDefinitionAttributesNode atts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == LayoutSlotName);
            if (atts == null)
                return "Top";

            return atts.DefaultDescriptionsLayout;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Builds a table with an optional title row, using the TitleTextblock control and the
        // TextBlock_Subtitle class, followed by one row that WebFormHelper fills with the
        // section's children.
        public string GetWebForm(Elderen.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> table = new Dictionary<string, object>();
            // Only Center and Right add an align attribute; Left, the normal default, leaves the
            // table unaligned.
            if (this.Align == AlignEnum.Center)
                table.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                table.Add("align", "right");

            // BeginTable opens the table that EndTable closes after the content row, so both must
            // stay paired around the rows.
            sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, table));
            if (!string.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                string titleTable = Elderen.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId(STR_ControlTitleTextBlock), "TextBlock_Subtitle", this.Title);
                sb.Append(titleTable);
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }

        // Wraps the section in the card start and end markup from CardComponentGeneratorHelper.
        // Between them, the responsive attributes table is generated under the
        // AttributesContainerTable control name with the LanviRaTable_TabularContentContainer
        // class.
        public string GetAbstractWebForm(Elderen.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            // The container table name is added to the root WebFormNode's NonDeletableTables on
            // every call, including each time a layout transformation renders the section again.
            string titleTable = (string) this.ControlAttributesContainerTable();
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(titleTable);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(titleTable,"LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
            
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        #region IWebFormGenerator Members

        // Each Control accessor turns a ControlDef id into this node's generated control name
        // through GetControlNameFromId.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)this.GetControlNameFromId(STR_TblResponsiveTable_ContainerNode);
        }

        public string ControlTitleCell()
        {
            return (string)this.GetControlNameFromId(STR_ControlTitleCell);
        }

        public string ControlTitleContainerTable()
        {
            return (string)this.GetControlNameFromId(STR_ControlTitleContainerTable);
        }

        public string ControlIcon()
        {
            return (string)this.GetControlNameFromId(STR_ControlIcon);
        }

        public string ControlTitleTextBlock()
        {
            return (string)this.GetControlNameFromId(STR_ControlTitleTextBlock);
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)this.GetControlNameFromId(STR_ControlCollapsibleImageContainer);
        }

        public string ControlCollapsibleImage()
        {
            return (string)this.GetControlNameFromId(STR_ControlCollapsibleImage);
        }

        public string ControlAttributesContainerTable()
        {
            return (string)this.GetControlNameFromId(STR_ControlAttributesContainerTable);
        }

        // Resolves the generated name of the ToggleSubroutine method declared on the class.
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId(STR_EventToggleSubroutine);
        }

        // The collapsible open and collapsed images, like the icon and collapsed container classes
        // below, come from the form's WebPanelDesignerSettings rather than from this node.
        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleOpenImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
        }

        public Jalnora.Architecture.Common.Objects.KBObjectReference GetCollapsibleCollapsedImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
        }

        // Uses the SectionClass getter, so an unset class yields the Title-dependent default text.
        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        #endregion

        #region IDynamicLayoutContentNode Members
        // Renders the abstract form and parses it as XML so that only the inner XML of its root
        // element is copied. Each node matched by the slot's AttributesTableXpathSearchExpression
        // gets controlName set to the responsive container table name, and its content replaced.
        // The rendered markup must be well-formed XML with one root, or LoadXml throws.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // The WebFormPart is taken from the KB object owning the designer part, so rendering
            // uses the same part the generator would.
            string attsHtml = GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<Elderen.Common.Parts.WebFormPart>());
            
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.LoadXml(attsHtml);
            string contents = tempDoc.DocumentElement.InnerXml;

            foreach (XmlNode attsNode in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(attsNode, "controlName", (string)this.GetControlNameFromId(STR_TblResponsiveTable_ContainerNode));
                attsNode.InnerXml = contents;
            }
        }

        // Same flow as ApplyTransformation but for the plain HTML form: it renders GetWebForm,
        // matches AttributesTableHTMLXpathSearchExpression, and sets the id attribute instead of
        // controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string attsHtml = GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Elderen.Common.Parts.WebFormPart>());
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.LoadXml(attsHtml);
            string contents = tempDoc.DocumentElement.InnerXml;
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode attsNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(attsNode, "id", (string)this.GetControlNameFromId(STR_TblResponsiveTable_ContainerNode));
                attsNode.InnerXml = contents;
            }
        }
        // Maps the slot's "Action" control name to this node's responsive container table name.
        // The indexer overwrites any earlier entry for that key, and the variable maps are left
        // unchanged.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("Action")] = base.GetControlNameFromId(STR_TblResponsiveTable_ContainerNode);
        }

        #endregion

        #region IVariablesGenerator Members

        // Yields at most one variable: when BasedOnSDT is set, a variable with id SDTVariable
        // whose custom type is built from the referenced SDT with the OBJECT type. Without an SDT
        // the sequence is empty.
        public IEnumerable<FormVariable> GetVariables(Elderen.Common.Parts.VariablesPart varsPart)
        {
            if (BasedOnSDT != null)
            {
                Elderen.Common.Variable v = new Elderen.Common.Variable(varsPart);
                v.SetPropertyValue("ATTCUSTOMTYPE", Elderen.Common.CustomTypes.AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Elderen.Common.Objects.SDT, Elderen.Common.eDBType.OBJECT));
                yield return new FormVariable(v, STR_VarSDT);
            }
        }

        #endregion //IVariablesGenerator Members

        #region IMethodsGenerator
        // Returns null, so that no code is generated for UserSDTLoad, when no SDT is set or when a
        // level is chosen; otherwise it returns a single comment line naming this node's SDT
        // variable.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return null;
            }

            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName() );
        }

        // None of this node's generated methods take parameters, and user-edited parameters are
        // not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        
        // The toggle subroutine, initialization code and click events are all produced by
        // CardComponentGeneratorHelper from this node and its designer part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // Both the CollapsibleImageClick and TitleClick method ids are implemented by this one
        // method, so clicking the image or the title produces the same generated event code.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }
        #endregion // IMethodsGenerator

        #region Public Methods

        // Generated name of the SDTVariable declared by VariableDef, the variable GetVariables
        // produces when BasedOnSDT is set.
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId(STR_VarSDT);
        }

        #endregion

        #region Private Methods

        // Resolves the SDT expression this section's fields bind to. A section with its own SDT
        // and no level returns its own variable name. Otherwise it asks CommonHelpers for the
        // enclosing SDT node and, for a grid, uses its main SDT, or, for another AttributesNode,
        // recurses. For example, a section with a level set under an outer section that has an SDT
        // and no level returns the outer section's variable name. Any other case throws with this
        // node's name and its SDT element name.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            BaseDesignerNode current = CommonHelpers.GetParentSDTNode(this);

            if (current is BaseGridNode)
            {
                return (current as BaseGridNode).GetMainSDT();
            }
            else if (current is AttributesNode)
            {
                return (current as AttributesNode).GetLevelSDT();
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }

        // Returns one help page id when the section is inside a grid and another everywhere else.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        // Adds one child per candidate, in list order, and copies VisibleDefault to each. Without
        // an SDT, useAttributes chooses between an AttributeNode referencing the attribute and a
        // VariableNode based on the same definition. With an SDT, every candidate becomes an
        // SDTVariableNode whose Field is the candidate's Name, and useAttributes is ignored. An
        // empty list adds nothing.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, Boolean useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attNode = new AttributeNode(this, FormDesignerPart);
                        attNode.Attribute = new Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                        attNode.Visible = att.VisibleDefault;
                        this.AddNewChild(attNode);
                    }
                    else
                    {
                        VariableNode variableNode = new VariableNode(this, FormDesignerPart);
                        variableNode.BasedOn = att.BasedOn;
                        variableNode.Visible = att.VisibleDefault;
                        this.AddNewChild(variableNode);
                    }
                }
                else
                {
                    SDTVariableNode sdtvarNode = new SDTVariableNode(this, FormDesignerPart);
                    sdtvarNode.Field = att.Name;
                    sdtvarNode.Visible = att.VisibleDefault;
                    this.AddNewChild(sdtvarNode);
                }
            }
        }
        #endregion
    }
}
