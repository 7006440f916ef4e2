/*
 * Represents a designer node for a section of attributes and variables on a web panel form, and
 * turns its properties and children into form markup, variables and event code. The attributes on
 * the class declare control, variable and method ids, each with a name template built on the
 * node's internal name; the methods below resolve those ids through GetControlNameFromId,
 * GetVariableNameFromId and GetEventNameFromId. Property values live in the node's property bag,
 * and IsVisibleProperty and GetDefaultValue decide what shows and what it defaults to, based on
 * the form's generator, the Title, the parent node and the layout slot. GetWebForm builds a
 * table-based form and GetAbstractWebForm a responsive one. The layout transformation methods
 * render one of these, parse it as XML and put its content into the layout slot whose name equals
 * LayoutSlotName. Setting BasedOnSDT adds an SDT variable, SDT children and load code.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs an id with a name template that contains
    // {InternalName}. The ids, such as "TitleTextblock", "SDTVariable" and "ToggleSubroutine", are
    // the strings passed to the name lookups and named by the BaseDesignerNodeMethodImplementer
    // attributes further down.
    [NodeDefinitionAttribute("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Parsed, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Parsed, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.NodeControl, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]  //used by the attributes container table
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.NodeControl, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]  //the container for the "ResponsiveTable"
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.UserParmInternalName, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.UserParmInternalName, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [ControlDef("Icon", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.NodePartControl, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
    IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // Yields the child node types this section accepts. Because it is an iterator, BasedOnSDT
        // and the parent chain are read when the sequence is enumerated, not when it is created. A
        // nested AttributesNode is allowed only when this section is itself based on an SDT, which
        // lets an SDT section hold a section for an inner level.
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

            // SDTVariableNode children are allowed in two cases: when this section has its own
            // SDT, or when its grandparent is a FreeStyleGridNode whose GridSDT is set. The second
            // case does not allow nested sections.
            if (BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
        }

        // Inside a grid or a multiple selection node the section is shown as "Summary"; anywhere
        // else the base caption is used.
        public override string InternalCaption
        {
            get
            {
                if(this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }
                return base.InternalCaption;
            }
        }

        #region IGetCommands

        // Offers the add-grid, add-attributes, add-SDT and add-multiple-selection commands for
        // this node. Each enumeration creates new command instances.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromDataProvider();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddSDT();
            yield return new Commands.CommandAddMultipleSelection();
        }

        #endregion


        #region Properties

        // A non-empty Title adds a title row in GetWebForm, makes IconImage and Collapsible
        // visible under the bootstrap generator, and selects the with-title default for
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
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Image))]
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

        // Shown only when Title is set and Collapsible is true; the same rule appears in
        // IsVisibleProperty.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only. It ties this section to a named attributes slot of the layout definition.
        // When it is empty, DescriptionsLayout defaults from designer settings instead of from the
        // layout object, and the transformation methods need it to match a slot.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Restricted to Left or Top. Its default is resolved again when the parent changes,
        // through GetDefaultValue.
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

        // The getter reads through GetClassType rather than the property bag directly. Its default
        // depends on whether Title is empty, so the default is re-resolved when Title changes.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionClass");
            }
            set { SetPropertyValue("SectionClass", value); }
        }

        // Null means the section holds plain attributes or variables. A reference switches it to
        // SDT mode, which affects the allowed children, GetVariables, the load code and
        // InferAttributesContentFromAttributes.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        // Resolves the reference against the part's model. The result is null when BasedOnSDT is
        // null or when the resolved object is not an SDT, because of the as-cast.
        public SDT BasedOnSdtObject
        {
            get
            {
                return (this.BasedOnSDT as KBObjectReference)?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // Empty together with a set BasedOnSDT means this section owns its SDT variable. A
        // non-empty value means the section shows a level of an SDT held by an ancestor, which
        // GetLevelSDT resolves.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT")]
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

        #endregion

        #region IPropertyProvider Members

        // Under a FreeStyleSectionNode parent, the SDT properties stay visible only once
        // BasedOnSDT has been set. The styling properties depend on which generator the root
        // WebFormNode uses. Any property not listed is always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    if (this.Parent is FreeStyleSectionNode)
                    {
                        return this.BasedOnSDT != null;
                    }
                    return true;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BaseBootstrapGenerator;
                case "IconImage":
                case "Collapsible":
                    // For example, with the bootstrap generator and Title "Customer", IconImage
                    // and Collapsible are visible. StartCollapsed stays hidden until Collapsible
                    // is also true.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BaseBootstrapGenerator && !string.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BaseBootstrapGenerator && !string.IsNullOrEmpty(Title) && Collapsible;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB3Generator;
            }
            return true;
        }

        #endregion

        #region IPropertyDefaultValueProvider Members

        // Fills value for the property names that have default resolvers and returns whether that
        // value is non-null. Every listed case assigns value before the break.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "SectionClass":
                    // Picks between two class names from the designer settings: one for a section
                    // without a title and one for a section with a title.
                    if (string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    break;
                case "DescriptionsLayout":
                    // Without a layout slot, the designer-wide setting applies. With a slot, the
                    // layout definition's own default applies, with "Top" as the fallback.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                    {
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                case "Align":
                    // Sections inside a grid or a multiple selection node default to right
                    // alignment; all other sections default to left.
                    if (this.Parent is BaseGridNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else if (this.Parent is MultipleSelectionNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else
                    {
                        value = AlignEnum.Left;
                    }
                    break;
                default:
                    // Any property name not listed throws, and the message carries the property
                    // name and the node path.
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        #endregion


        // Walks up to the nearest LayoutContentNode and looks through its layout definition for
        // the attributes definition whose InternalName equals LayoutSlotName. It falls back to
        // "Top" when no definition matches.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutAttributesDefinition = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().
                GetChildrenByType<LayoutDefinitionAttributesNode>().
                FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (layoutAttributesDefinition != null)
            {
                return layoutAttributesDefinition.DefaultDescriptionsLayout;
            }
            return "Top";
        }

        #region IGetRowsCells

        // Row and cell layout is computed entirely by WebFormHelper from this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator Members

        // Builds a one-column table. Align maps Right and Center to an align parameter, and Left
        // adds none. A title row appears only when Title is non-empty, followed by one row that
        // holds all child content. For example, Title "Customer" with Align Right gives a
        // right-aligned table with two rows.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder   sb;
            Dictionary<string, object> tb_params;

            sb = new StringBuilder();
            tb_params = new Dictionary<string, object>();
            switch (Align)
            {
                case AlignEnum.Right:
                    tb_params.Add("align", "right");
                    break;
                case AlignEnum.Center:
                    tb_params.Add("align", "center");
                    break;
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, tb_params));

            //Title
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                // The text block takes its control name from the "TitleTextblock" id, so its event
                // template "TextBlock_Attributes_{InternalName}.Click" refers to this same
                // control.
                string title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
                sb.Append(title);
                sb.Append("</TD></TR>");
            }
            
            //Attributes
            sb.Append("<TR><TD>");
            
            // The helper appends the children's markup into the same builder, which is passed by
            // ref, between the row tags written around it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            
            sb.Append(@"</TD></TR>");

            //End Table
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator

        // Wraps the responsive attribute content in the card component's start and end markup. The
        // container table takes its name from the "AttributesContainerTable" id.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            string controlName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, (BaseDesignerNode) this, ref sb, webFormPart);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        #endregion

        #region Public Methods

        // These accessors expose the resolved names of the controls and the event declared on the
        // class, for code outside this class.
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

        // The collapsible images and the theme classes come from the designer-wide settings on
        // each call and are not stored on the node.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        // Returns the effective SectionClass, which is the title-dependent default unless the user
        // set a value.
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();
        }

        #endregion

        #region IDynamicLayoutContentNode
        // Renders the responsive form, parses it and keeps only the root element's InnerXml, so
        // the wrapper element is dropped. The method then finds the slot definition among
        // layoutNode's direct children by LayoutSlotName. Every node matched by the slot's XPath
        // gets this node's container name and the same content, replacing what it held.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string xmlNodeContent = null;
            XmlDocument myDocument = new XmlDocument();
            // LoadXml needs the generated markup to be well-formed XML with a single root element,
            // or it throws XmlException.
            myDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            XmlNode rootNode = myDocument.DocumentElement;
            xmlNodeContent = rootNode.InnerXml;
            // A child whose InternalName equals LayoutSlotName must exist. Otherwise attsNode is
            // null and the next line throws. The direct cast also throws if the matching child is
            // another type.
            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList targetNodes = xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression);
            foreach (XmlNode node in targetNodes)
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = xmlNodeContent;
            }
        }

        // Mirrors ApplyTransformation for the HTML form. It renders with GetWebForm, selects
        // targets with the slot's HTML XPath, and sets "id" instead of "controlName".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string xmlNodeContent = null;
            XmlDocument myDocument = new XmlDocument();
            myDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            XmlNode rootNode = myDocument.DocumentElement;
            xmlNodeContent = rootNode.InnerXml;
            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList targetNodes = htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode node in targetNodes)
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = xmlNodeContent;
            }
        }

        // Maps the slot definition's "Action" control name to this node's responsive container
        // name, overwriting any existing entry for that key. The two variable maps are not
        // touched. Like the transformations, this needs a slot whose name matches LayoutSlotName.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[attsNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariableGenerator Members

        // Declares at most one variable. When BasedOnSDT is set, it yields a variable typed as the
        // SDT under the "SDTVariable" id, whose name template is "{InternalName}_SDT". Otherwise
        // the sequence is empty.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (BasedOnSDT != null)
            {
                Variable attVar = new Variable(varsPart);
                attVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.GX_NONE));
                yield return new FormVariable(attVar, "SDTVariable");
            }
        }

        #endregion

        #region IMethodsGenerator Members
        // Only a section that owns its SDT, meaning BasedOnSDT is set and the level is empty, gets
        // a placeholder comment naming its SDT variable. Level sections and plain sections return
        // null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
            }
            return null;
        }

        // No parameters are generated for any of this node's methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means existing user parameters are replaced, never merged.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;  //Replace ALL with new Parms
        }
        
        // Generation of the collapse toggle subroutine is delegated to the card component helper.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        // The card component helper appends this section's initialization code, such as
        // start-collapsed handling, to sb.
        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // One generator serves both the collapsible image click and the title click, so both
        // controls produce the same event code.
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
        }
        #endregion

        #region Misc

        // Resolves the name of the variable declared by GetVariables.
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        // Returns the SDT expression this section reads from. A section that owns its SDT returns
        // its own variable. Otherwise the method looks for the ancestor holding the SDT: a grid
        // gives its main SDT, and an attributes section recurses, so a chain of nested levels
        // resolves from the outermost owner.
        internal string GetLevelSDT()
        {
            BaseDesignerNode node;

            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            //Search the parent node that holds the SDT
            node = CommonHelpers.GetParentSDTNode(this);

            //A grid parent gives its main SDT
            if (node is BaseGridNode)
            {
                return (node as BaseGridNode).GetMainSDT();
            }
            //An attributes parent resolves its own level SDT (SDT inside an SDT)
            else if (node is AttributesNode)
            {
                return (node as AttributesNode).GetLevelSDT();
            }
            else
            {
                // Reached when no grid or attributes ancestor holds an SDT. The message includes
                // this node's name and the level element's name.
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

        // Returns one help page id for sections inside a grid and another for every other parent.
        public override int GetHelpPageId()
        {
            BaseDesignerNode node = Parent as BaseDesignerNode;

            if (node is BaseGridNode)
                return 20003;
            
            return 19925;
        }

        // Adds one child per candidate, in list order; an empty list adds nothing. Without an SDT,
        // useAttributes chooses between an AttributeNode that references the attribute's object
        // and a VariableNode based on it. With an SDT, the method always adds an SDTVariableNode
        // whose Field is the candidate's name, and useAttributes is ignored. Each child copies the
        // candidate's VisibleDefault.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode aNode = new AttributeNode(this, this.FormDesignerPart);
                        aNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        aNode.Visible = att.VisibleDefault;
                        this.AddNewChild(aNode);
                    }
                    else
                    {
                        VariableNode vNode = new VariableNode(this, this.FormDesignerPart);
                        vNode.BasedOn = att.BasedOn;
                        vNode.Visible = att.VisibleDefault;
                        this.AddNewChild(vNode);
                    }
                }
                else
                {
                    SDTVariableNode sNode = new SDTVariableNode(this, this.FormDesignerPart);
                    sNode.Field = att.Name;
                    sNode.Visible = att.VisibleDefault;
                    this.AddNewChild(sNode);
                }
            }
        }



        #endregion

    }
}
