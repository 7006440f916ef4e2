/*
 * Defines a designer node for a section of fields in a web panel form: it declares which child
 * nodes it accepts, its editable properties with their visibility and default rules, and the
 * controls, variable and methods it generates. Markup comes from two paths: GetWebForm builds a
 * plain table for the PELRETEC generator, while GetAbstractWebForm builds a card-style responsive
 * table through CardComponentGeneratorHelper. When the node fills a layout slot named by
 * LayoutSlotName, the ApplyTransformation methods find the slot definition with that InternalName
 * and replace the content of its matching XML nodes with this generated markup. When BasedOnSDT is
 * set, the node adds an SDT variable and accepts SDT field children. GetLevelSDT then resolves
 * which SDT variable its fields read, either its own or one found by walking up to a parent grid
 * or section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers.Structures;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef is the id used by
    // GetControlNameFromId, GetVariableNameFromId, GetEventNameFromId and
    // BaseDesignerNodeMethodImplementer further down, and by the constant classes in the other
    // partial file. Renaming an id here means renaming it in all of those places too.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="Title")]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Generated, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Generated, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Generated, "{InternalName}_SDT", true)]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "CollapsibleImageContainer_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'ToggleCollapsibleSection({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // The first twenty types are always allowed. SDT-related children depend on context: with
        // BasedOnSDT set, SDTVariableNode and a nested AttributesNode are also allowed. Without
        // it, SDTVariableNode is allowed only under a grid bound to an SDT.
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
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else
            {
                // The check looks two levels up, at the parent's parent. For example, a section
                // inside a node that sits in a FreeStyleGridNode whose GridSDT is set may hold SDT
                // field children even though the section itself has no BasedOnSDT.
                FreeStyleGridNode parentGrid = Parent != null ? ((BaseDesignerNode)Parent).Parent as FreeStyleGridNode : null;
                if (parentGrid != null && parentGrid.GridSDT != null)
                    yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Inside a grid or a multiple-selection node, the section acts as the row summary,
                // so its caption changes. GetHelpPageId and the Align default make the same parent
                // check.
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                    return "Summary";
                return base.InternalCaption;
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The commands are yielded lazily, in this fixed order, every time they are asked for.
            // None of them depends on the node's state.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        #region Layout_Node_Attribute

        // Whether Title is empty drives several rules below: icon and collapse visibility, the
        // SectionClass default, and the title row in GetWebForm.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>(AttributesNodePropertiesNames.TITLE); }
            set { SetPropertyValue(AttributesNodePropertiesNames.TITLE, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(AttributesNodePropertiesNames.TITLE)]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>(AttributesNodePropertiesNames.ICONIMAGE); }
            set { SetPropertyValue(AttributesNodePropertiesNames.ICONIMAGE, value); }
        }

        // Only meaningful together with a non-empty Title. IsVisibleProperty hides it otherwise,
        // and always under PELRETEC.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver(AttributesNodePropertiesNames.TITLE)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>(AttributesNodePropertiesNames.COLLAPSABLE); }
            set { SetPropertyValue(AttributesNodePropertiesNames.COLLAPSABLE, value); }
        }

        // Needs both a non-empty Title and Collapsible set to true before it is shown, which is
        // why the resolver names both properties.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>(AttributesNodePropertiesNames.STARTCOLLAPSED); }
            set { SetPropertyValue(AttributesNodePropertiesNames.STARTCOLLAPSED, value); }
        }

        // Read-only in the property grid. When it is set, the DescriptionsLayout default is read
        // from the matching layout slot, and the transformation methods use it to locate that
        // slot.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>(AttributesNodePropertiesNames.LAYOUTSLOTNAME); }
            set { SetPropertyValue(AttributesNodePropertiesNames.LAYOUTSLOTNAME, value); }
        }

        // Restricted to Left or Top. When no value is stored, the default comes from
        // GetDefaultValue.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>(AttributesNodePropertiesNames.DESCRIPTIONSLAYOUT); }
            set { SetPropertyValue(AttributesNodePropertiesNames.DESCRIPTIONSLAYOUT, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>(AttributesNodePropertiesNames.ALIGN); }
            set { SetPropertyValue(AttributesNodePropertiesNames.ALIGN, value); }
        }
        
        // Read through GetClassType rather than GetPropertyValue. Its default depends on whether
        // Title is empty, so a different default class applies when a title is added or removed.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver(AttributesNodePropertiesNames.TITLE)]
        [System.ComponentModel.Category("Appearance")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, AttributesNodePropertiesNames.SECTIONCLASS); }
            set { SetPropertyValue(AttributesNodePropertiesNames.SECTIONCLASS, value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(AttributesNodePropertiesNames.BASEDONSDT); }
            set { SetPropertyValue(AttributesNodePropertiesNames.BASEDONSDT, value); }
        }
        
        // An empty level while BasedOnSDT is set means this node owns the SDT variable. A
        // non-empty level makes GetLevelSDT search the ancestors instead, and it also stops the
        // load helper from being generated.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>(AttributesNodePropertiesNames.BASEDONSDTLEVEL); }
            set { SetPropertyValue(AttributesNodePropertiesNames.BASEDONSDTLEVEL, value); }
        }
        
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(AttributesNodePropertiesNames.RESPONSIVE_SIZES); }
            set { SetPropertyValue(AttributesNodePropertiesNames.RESPONSIVE_SIZES, value); }
        }

        // Each case checks the current state (generator, Title, Collapsible, Parent) every time it
        // runs. Any property not listed is always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case AttributesNodePropertiesNames.ICONIMAGE:
                case AttributesNodePropertiesNames.COLLAPSABLE:
                    // With the PELRETEC generator the icon and collapse options are always hidden.
                    // Otherwise they need a non-empty Title, since they decorate the title bar.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PELRETEC)
                        return false;
                    else return !(String.IsNullOrEmpty(this.Title));
                case AttributesNodePropertiesNames.STARTCOLLAPSED:
                    // Under any generator other than PELRETEC, all three conditions must hold: a
                    // non-empty Title and Collapsible set to true. For example, a Title of "Data"
                    // with Collapsible false keeps this property hidden.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PELRETEC)
                        return false;
                    else if (String.IsNullOrEmpty(this.Title))
                        return false;
                    else return this.Collapsible;
                case AttributesNodePropertiesNames.ALIGN:
                    // Align is used only by the PELRETEC table markup in GetWebForm, so it is visible
                    // only there. SectionClass and ResponsiveSizes are the opposite case.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PELRETEC);                
                case AttributesNodePropertiesNames.SECTIONCLASS:
                case AttributesNodePropertiesNames.RESPONSIVE_SIZES:
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.PELRETEC);
                // Inside a FreeStyleSectionNode these properties stay hidden unless BasedOnSDT
                // already has a value, so a value that is already set can still be seen and
                // edited.
                case AttributesNodePropertiesNames.BASEDONSDT:
                case AttributesNodePropertiesNames.BASEDONSDTLEVEL:
                    return (!(this.Parent is FreeStyleSectionNode) || BasedOnSDT != null);
                default:
                    return true;
            }
        }
        #endregion

        // Supplies defaults for the four properties listed here. It returns true only when a
        // non-null value was produced, and any other property name throws instead of returning
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case AttributesNodePropertiesNames.DESCRIPTIONSLAYOUT:
                    // With no layout slot, the designer-wide setting is used. With a slot, the
                    // default comes from the layout object, for example "Top" when no slot of that
                    // name exists.
                    if (String.IsNullOrEmpty(this.LayoutSlotName))
                        value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case AttributesNodePropertiesNames.SECTIONCLASS:
                    // A section with a title and one without use two separate default classes from
                    // the settings. Both are wrapped in a ClassType built from the designer's
                    // model.
                    if (!String.IsNullOrEmpty(this.Title))
                        value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
                    else
                        value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
                    break;
                case AttributesNodePropertiesNames.RESPONSIVE_SIZES:
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case AttributesNodePropertiesNames.ALIGN:
                    // A section under a grid or a multiple-selection node defaults to Right; any
                    // other placement defaults to Left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                default:
                    // Reached for any property whose default resolver this node does not
                    // implement, with the property name and node path in the message.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // A setting that returns null, such as an unset default class name, makes this return
            // false rather than throw.
            return (value != null);
        }

        // Searches the layout definition of the nearest LayoutContentNode ancestor for an
        // attributes slot whose InternalName equals LayoutSlotName. If no slot matches, it falls
        // back to "Top".
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
                .GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (atts == null)
                return "Top";
            return atts.DefaultDescriptionsLayout;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Markup for the PELRETEC generator: one table, with an optional title row, then a single cell
        // that holds all child fields. Left alignment adds no align attribute.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Only Center and Right add an align entry to the table definitions. Left leaves the
            // dictionary empty, so BeginTable receives no alignment.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> tableDefinitions = new Dictionary<string, object>();
            if (this.Align == AttributesNode.AlignEnum.Center)
            {
                tableDefinitions.Add("align", "center");
            }
            else if (this.Align == AttributesNode.AlignEnum.Right)
            { 
                tableDefinitions.Add("align", "right");                
            }
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableDefinitions));
            // The title row is emitted only for a non-empty Title, using the TitleTextblock
            // control name and the TextBlock_Subtitle class.
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string title = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(title);
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");
            // The helper writes the child fields straight into the same builder through ref, so
            // they land inside the cell opened just above.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        // Builds the responsive markup that every generator except PELRETEC uses.
        // ApplyTransformation also uses it for layout slots.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The start and end calls bracket the content. They must stay paired around the
            // responsive table so the card wrapper stays well formed.
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            
            // The container table name is added to the root form's NonDeletableTables before the
            // table is generated. This happens on every call, so repeated calls add the same name
            // again.
            string containerTableName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTableName);

            // The responsive table is named after the container control and uses a fixed table
            // class. Its column sizes come from ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        // Each accessor turns a ControlDef id declared on the class into its generated control
        // name. The last four accessors take their id from AttributesNodeControlNames instead of a
        // literal.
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
            return this.GetControlNameFromId(AttributesNodeControlNames.ATTRIBUTES_SECTION_TITLE);
        }

        public string ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId(AttributesNodeControlNames.ATTRIBUTES_SECTION_COLLAPSIBLE_IMAGE_CONTAINER);
        }

        public string ControlCollapsibleImage()
        {
            return this.GetControlNameFromId(AttributesNodeControlNames.ATTRIBUTES_SECTION_COLLAPSIBLE_IMAGE);
        }

        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId(AttributesNodeControlNames.ATTRIBUTES_SECTION_ATTRIBUTES_CONTAINER_TABLE);
        }

        // Resolves the ToggleSubroutine MethodDef id into its generated subroutine name.
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId(AttributesNodeEventNames.TOGGLE_SUBROUTINE);
        }

        // This and the three theme getters below read WebPanelDesignerSettings on every call.
        // Nothing is cached, so a change to the settings takes effect on the next generation.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;
        }
        public string GetCollapsedContainerThemeClass()
        {
            return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
        }

        // The theme class is the string form of SectionClass, so it follows whatever default
        // GetDefaultValue chose when no class is stored.
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();           
        }

        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {           
            // The generated form is parsed as XML, so it must be well formed; otherwise LoadXml
            // throws an XmlException.
            string form = String.Empty;
            // GetAbstractWebForem always generates the table with the attributes in the cell.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            // InnerXml drops the generated root element and keeps only its children, which then
            // become the content of each slot node.
            form = doc.DocumentElement.InnerXml;

            // Finds the slot definition whose InternalName equals LayoutSlotName. That slot's
            // XPath expression selects the target nodes in the layout XML.
            var att = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
            System.Collections.IEnumerator ie = xml.SelectNodes(att.AttributesTableXpathSearchExpression).GetEnumerator();            
            while (ie.MoveNext())
            {
                XmlNode node = (ie.Current as XmlNode);  
                // Every matched node gets the same controlName and the same markup. InnerXml
                // replaces only child nodes, so the property set on the node itself is kept.
                WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                
                node.InnerXml = form;   
            }
        }

        // Works like ApplyTransformation but for the HTML layout. It uses the PELRETEC table
        // markup from GetWebForm, the slot's HTML XPath expression, and an id attribute instead of
        // controlName.
        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string form = String.Empty;
            // GetWebForem always generates the table with the BeginTable method
            // returning a simple html table, so we can set its id to our 
            // control name and disassemble it and reassemble on the client
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            form = doc.DocumentElement.InnerXml;

            var att = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
            System.Collections.IEnumerator ie = htmlForm.SelectNodes(att.AttributesTableHTMLXpathSearchExpression).GetEnumerator();
            while (ie.MoveNext())
            {
                XmlNode node = (ie.Current as XmlNode);
                WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());                
                
                node.InnerXml = form;                
            }
        }

        // Maps the slot's Action control name to this node's responsive container table. The
        // indexer overwrites any earlier entry for the same key instead of throwing.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var att = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;           
            controlNameMap[att.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        // Yields one variable, typed as the referenced SDT and bound to the SDTVariable id, only
        // when BasedOnSDT is set. Otherwise it yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varsPart);

                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The variable's custom type is set from the SDT object resolved in the designer's
                // model.
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Loading code is produced only by the node that owns the SDT variable. A section with
            // a level set reads a parent's SDT instead, and returning null means nothing is
            // generated.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        // The generated methods take no parameters. Because KeepUserParameters returns false,
        // parameters the user has added are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }
        
        // Both click events share one generator, so clicking the title or the collapse image runs
        // the same toggle logic.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        // Resolves the SDT variable that this section's fields belong to. If the node owns the SDT
        // (BasedOnSDT set, empty level), it returns its own variable. Otherwise it asks the
        // nearest SDT ancestor: a grid gives its main SDT, and a section recurses. For example, a
        // section with a level set inside a section that owns an SDT returns the outer section's
        // variable. If no such ancestor is found, it throws.
        internal string GetLevelSDT()
        {
            if ((BasedOnSDT != null) && (String.IsNullOrEmpty(BasedOnSDTLevel)))
                return BasedOnSDTVariableName();

            var node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (node is BaseGridNode)
                return ((BaseGridNode)node).GetMainSDT();
            if (node is AttributesNode)
                return ((AttributesNode)node).GetLevelSDT();

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        // The help page depends only on whether the parent is a grid; any other parent gives the
        // second page.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        // Adds one child per candidate, in list order, copying VisibleDefault. An empty list adds
        // nothing.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidateAtt in candidateAttributes)
            {
                // With no SDT, useAttributes chooses between attribute children and variable
                // children based on the same attribute. With an SDT, each candidate becomes an SDT
                // field child matched by name, and useAttributes is ignored.
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                        attributeNode.Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
                        attributeNode.Visible = candidateAtt.VisibleDefault;
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {
                        VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
                        varNode.BasedOn = candidateAtt.BasedOn;
                        varNode.Visible = candidateAtt.VisibleDefault;
                        this.AddNewChild(varNode);
                    }
                }
                else
                {
                    SDTVariableNode sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtVarNode.Field = candidateAtt.Name;
                    sdtVarNode.Visible = candidateAtt.VisibleDefault;
                    this.AddNewChild(sdtVarNode);
                }
            }
        }
    }
}
