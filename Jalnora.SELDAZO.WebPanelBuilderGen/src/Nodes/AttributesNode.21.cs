/*
 * Defines a web panel designer node for a section of attributes and variables, with the child node
 * types, commands and properties it offers in the designer. Properties are shown or hidden
 * depending on the form generator kind set on the root WebFormNode. Markup is produced in two
 * ways: GetWebForm builds a classic HTML table, and GetAbstractWebForm builds a responsive card,
 * with both delegating the inner rows to WebFormHelper. The layout transformation methods find
 * this node's slot in a layout definition by matching LayoutSlotName and replace the matched XML
 * nodes with that generated content. When BasedOnSDT is set, the node also supplies an SDT-typed
 * variable and a load-event stub, and creates SDTVariableNode children instead of attribute or
 * variable children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Environment;
using Artech.Common.Properties;
using Artech.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Issues;
using Artech.Genexus.Common.Parms;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.WebForm;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.QualityAssurance;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleOnlyDuringGeneration, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleOnlyDuringGeneration, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.VisibleOnlyDuringDesign, "{InternalName}_SDT", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.VisibleOnlyDuringGeneration, "TextBlock_Attributes_{InternalName}", true)]   
    [MethodDef("UserSDTLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenToDesigner, "'U_LoadSDT({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// Lists the child node types the designer may add under this section. Because this is an
        /// iterator, the SDT-dependent checks run at enumeration time, so the list follows the
        /// current BasedOnSDT value and parent chain.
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
            yield return typeof(ActionGroupNode);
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

            // A section based on an SDT also accepts SDT field nodes and nested sections, which
            // GetLevelSDT later resolves through the parent chain.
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
        /// Gives the designer caption: a section under a grid or multiple-selection node is always
        /// shown as "Summary", even if it has a name. Otherwise the caption is InternalName, with
        /// the base caption used when the name is empty.
        /// </summary>
        public override string InternalCaption
        {
            get 
            { 
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        return "Summary";
                if (!string.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                return base.InternalCaption; 
            }
        }

        /// <summary>
        /// Yields a new command instance on each enumeration, so no command object is shared
        /// between calls.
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

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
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

        /// <summary>
        /// The visibility resolver depends on both Title and Collapsible, matching the two checks
        /// in IsVisibleProperty for this property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [System.ComponentModel.DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { SetPropertyValue("ShowBorders", value); }
        }

        #region Layout Properties

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// No constant default is given. The value comes from GetDefaultValue and is recalculated
        /// when the parent changes.
        /// </summary>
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
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        #endregion

        #region SDT properties

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        /// <summary>
        /// Resolves the BasedOnSDT reference against the current model. Returns null when no
        /// reference is set, or when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference reference = BasedOnSDT;
                return (reference == null) ? null : reference.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        #endregion

        #region Responsive Properties

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


        #endregion

        /// <summary>
        /// Decides which properties the property grid shows. Collapsible and IconImage appear only
        /// for the responsive generator and only when a Title is set. StartCollapsed additionally
        /// requires Collapsible to be true. Align belongs to the old generator only, while
        /// SectionClass, ResponsiveSizes and ShowBorders belong to the responsive generator only.
        /// Any other property is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.responsive)
                        return false;
                    return !string.IsNullOrEmpty(this.Title);

                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.responsive)
                        return false;
                    if (string.IsNullOrEmpty(this.Title))
                        return false;
                    return this.Collapsible;

                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Inside a free-style section, the SDT properties stay visible only once an
                    // SDT is already assigned. Everywhere else they are always visible.
                    return (this.Parent is FreeStyleSectionNode) ? this.BasedOnSDT != null : true;

                case "Align":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.old);

                case "SectionClass":
                case "ResponsiveSizes":
                case "ShowBorders":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.responsive);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Supplies defaults for properties that declare a default value resolver. The method
        /// returns true only when a non-null value was produced. An unexpected property name throws
        /// instead of silently returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    {
                        // A section placed in a layout slot takes its descriptions layout from the
                        // layout definition. An unslotted section uses the web panel designer
                        // settings.
                        if (!string.IsNullOrEmpty(this.LayoutSlotName))
                            value = GetDescriptionsLayoutFromLayoutObject();
                        else
                        {
                            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                            value = settings.DescriptionsLayout;
                        }
                    }
                    break;

                case "Align":
                    {              
                        // Sections under a grid or multiple-selection node default to right
                        // alignment, and all others default to left.
                        if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                            value = AlignEnum.Right;
                        else
                            value = AlignEnum.Left;
                    }
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // For example, if the designer settings hold a null DescriptionsLayout, this returns
            // false and value stays null.
            return (value != null);
        }

        /// <summary>
        /// Looks in the layout definition of the nearest LayoutContentNode ancestor for the
        /// attributes slot whose InternalName equals LayoutSlotName. If no slot matches, it returns
        /// "Top".
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // In Layout objects, we define the default Descriptions layout for each attributes slot
            LayoutDefinitionAttributesNode att = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(
            delegate(LayoutDefinitionAttributesNode atts)
            {
                return (atts.InternalName == this.LayoutSlotName);
            }
            );

            if (att == null)
                return "Top";

            return att.DefaultDescriptionsLayout;
        }

        #region IGetRowsCells Members
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Builds the classic (non-responsive) table markup. It adds an align attribute only for
        /// Center or Right, so Left produces a plain table. It adds a title row above the content
        /// row only when Title is non-empty.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> attributes = new Dictionary<string, object>();

            if (this.Align == AlignEnum.Center)
                attributes.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                attributes.Add("align", "right");

            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

            if (!string.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                sb.Append(WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");

            // The helper appends the child rows directly into sb, which is passed by reference, so
            // the content row must be opened before this call and closed after it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Builds the responsive card markup by wrapping the attributes content between the start
        /// and end fragments of the card helper. The start/content/end order gives the card a
        /// balanced structure.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            GetAttributesComponentContentWebForm(webFormPart, sb);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Appends the responsive container table for this section to sb. The container's control
        /// name is first registered on the root form as non-deletable, so the generated table is
        /// protected from being removed as an unused table.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string controlName = this.GetControlNameFromId("AttributesContainerTable");
            ((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(controlName);
            string sectionClass;
            // When no class is set, only the base container class is emitted; otherwise the custom
            // class is appended after a space, for example
            // "LanviRaTable_TabularContentContainer MyClass".
            if (!string.IsNullOrEmpty(this.SectionClass.ToString()))
                sectionClass = "LanviRaTable_TabularContentContainer " + this.SectionClass;
            else
                sectionClass = "LanviRaTable_TabularContentContainer";

            // ResponsiveSizes and the composed class are passed to the helper, which writes the
            // container and its child rows into sb.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, sectionClass, this.ResponsiveSizes, this, ref sb, webFormPart);
        }

        #endregion

        #region ControlGenerator Members

        /// <summary>
        /// Returns the generated control name for the responsive container table. Both layout
        /// transformation methods and the transformation map use this name.
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region LayoutDefinitionTransformationGenerator Members

        /// <summary>
        /// Replaces each node in the layout XML that matches this slot's attributes XPath with this
        /// section's responsive content, and renames it to the container control. The generated
        /// string is wrapped in a responsive table so it can be parsed as one XML document. Only
        /// the inner XML of that wrapper is copied, so the matched layout node itself takes the
        /// place of the wrapper table.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            // Finds the layout slot definition whose InternalName equals this node's
            // LayoutSlotName. Its XPath expression below selects the target nodes.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(
                        delegate(BaseDesignerNode n)
                        {
                            return n.InternalName == this.LayoutSlotName;
                        }
                    );

            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);

            sb.Append(WebLayout.EndTableCell());
            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            XmlDocument document = new XmlDocument();
            // LoadXml requires well-formed markup with a single root element, which the
            // surrounding begin/end table calls provide.
            document.LoadXml(sb.ToString());
            string contentWebForm = document.DocumentElement.InnerXml;

            // Each matched node gets the same content string. If several nodes match, they all
            // receive identical content and the same controlName.
            foreach (XmlNode node in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = contentWebForm;
            }
        }

        /// <summary>
        /// Does the same replacement as ApplyTransformation, but on the HTML form. It uses the
        /// classic GetWebForm table as the source, the slot's HTML XPath, and the "id" property
        /// instead of "controlName".
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string contentWebForm;
            LayoutDefinitionAttributesNode atts;

            XmlDocument document = new XmlDocument();
            document.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            // GetWebForm returns a single outer table, so DocumentElement is that table and only
            // its rows are copied into the matched nodes.
            contentWebForm = document.DocumentElement.InnerXml;

            atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(
                        delegate(BaseDesignerNode n)
                        {
                            return n.InternalName == this.LayoutSlotName;
                        }
                    );

            foreach (XmlNode node in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = contentWebForm;
            }
        }
        #endregion

        #region IQualityAssuranceGenerator Members

        /// <summary>
        /// Records in controlNameMap that the slot's "Action" control name corresponds to this
        /// section's container control. Only controlNameMap is written here, and the other two maps
        /// are left unchanged.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap, System.Collections.Generic.Dictionary<string, string> variableNameMap, System.Collections.Generic.Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(
                            delegate(BaseDesignerNode n)
                            {
                                return n.InternalName == this.LayoutSlotName;
                            }
                        );
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariableGenerator Members

        /// <summary>
        /// Yields at most one variable: an SDT-typed variable bound to the "SDTVariable"
        /// definition, and only when BasedOnSDT is set. Nothing is yielded otherwise. Because this
        /// is an iterator, the SDT lookup runs only when the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            //If we have a SDT on the Attributes node, we will add a SDT variable

            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                // The variable's type comes from the resolved SDT object through the custom type
                // property, so the generated variable is declared with that SDT's structure.
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.UNDEFINED));

                yield return new FormVariable(v, "SDTVariable");
            }

        }

        #endregion

        #region IMethodGenerator Members
        /// <summary>
        /// Implements the hidden UserSDTLoad event. It returns null when the section has no SDT, or
        /// when it targets an SDT level, because level sections read data already loaded by an
        /// ancestor. Otherwise it returns a one-line placeholder comment naming the SDT variable.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        /// <summary>
        /// Neither method adds parameters to generated methods or keeps parameters entered by the
        /// user.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region ICardComponent Members

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        #endregion

        #region IWebPropertyGenerator Members

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Finds the SDT variable or expression that this section's fields are read from. A section
        /// with both an SDT and a level uses its own variable. Otherwise the nearest SDT ancestor
        /// decides: a grid supplies its main SDT, and a parent section is asked recursively, so a
        /// chain of nested sections resolves upward until one of those cases applies.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();

            BaseDesignerNode parentSDTNode  = CommonHelpers.GetParentSDTNode(this);

            if (parentSDTNode is BaseGridNode)
                return ((BaseGridNode)parentSDTNode).GetMainSDT();

            if (parentSDTNode is AttributesNode)
                return ((AttributesNode)parentSDTNode).GetLevelSDT();

            // Reached when no SDT-based grid or section is found above. It throws with the section
            // name and the SDT element description, so generation stops rather than emitting an
            // unresolved reference.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }

        #endregion

        /// <summary>
        /// Chooses the help page: one id for a section under a grid and another for all other
        /// placements.
        /// </summary>
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        #region Infer from table / view

        /// <summary>
        /// Adds one child per candidate attribute, in list order, and copies each candidate's
        /// VisibleDefault. An empty list adds nothing.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                // BasedOnSDT is checked inside the loop, so its current value decides the child
                // type for every candidate.
                if (this.BasedOnSDT == null)
                {
                    // useAttributes picks attribute references (by the BasedOn object key) or
                    // variables based on the same definition.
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
                    // In an SDT-based section, candidates become SDT field nodes that refer to the
                    // field by the candidate's Name rather than by object key.
                    SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
                    node.Field = att.Name;
                    node.Visible = att.VisibleDefault;
                    this.AddNewChild(node);
                }
            }
        }

        #endregion
    }
}
