/*
 * An attributes section node for a web panel designer. It declares which child nodes it accepts
 * and exposes properties for the title, collapsing, borders, alignment, SDT binding and responsive
 * sizes, whose visibility and defaults depend on the root web form's generator and on the parent
 * node. It renders as a plain table (GetWebForm), as an abstract form wrapped by the card
 * component helper, or as content injected into layout definition XML at the slot named by
 * LayoutSlotName. When BasedOnSDT is set, it adds an SDT variable and a load-method stub, and
 * through GetLevelSDT it resolves which SDT expression nested children should read.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Reflection;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.NODE, ControlVisibilityType_Enum.NO_DESIGN, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.NO_DESIGN, "{InternalName}_SDT", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.NO_DESIGN, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.NODE, ControlVisibilityType_Enum.NO_DESIGN, "AttributesContainerTable_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.CLASS_BASED, MethodVisibilityType_Enum.PUBLIC, "'U_LoadSDT({InternalName})'", true)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// Child types the designer accepts under this node, in a fixed order. Because this is an
        /// iterator, the SDT-dependent tail is evaluated on each enumeration, so setting or
        /// clearing BasedOnSDT changes the result straight away.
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
            // A section bound to an SDT also accepts SDT fields and nested attribute sections. An
            // unbound section accepts SDT fields only when its grandparent is a FreeStyleGridNode
            // whose GridSDT is set.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
        }

        /// <summary>
        /// The caption is "Summary" under a grid or multiple selection parent. Otherwise it is
        /// InternalName, falling back to the base caption when the name is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
                {
                    return "Summary";
                }
                return (String.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName;
            }
        }

        /// <summary>
        /// Context commands for this node, in the order listed; a new instance of each command is
        /// created on every enumeration.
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

        /// <summary>
        /// Kept through a property definition on the node's Attributes bag rather than through
        /// GetPropertyValue like the other properties. GetAbstractWebForm validates it and passes
        /// its fully qualified name to the card helper.
        /// </summary>
        public Jalnora.Architecture.Common.Objects.KBObjectReference ComponentUserControl
        {
            get { return PropertyDefinitions.AttributesComponentUserControlProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.AttributesComponentUserControlProperty.Instance.SetValue(Attributes, value); }
        }
        #region Attribute section related properties

        /// <summary>
        /// When Title is empty, GetWebForm emits no title row, and IsVisibleProperty hides
        /// IconImage, Collapsible and StartCollapsed.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Gets or sets IconImage, the image used as section icon
        /// </summary>
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition, Description("Icon")]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition, DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// The resolver depends on both Title and Collapsible, matching IsVisibleProperty, which
        /// requires a non-empty title and Collapsible set to true.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title:Collapsible"), DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), DefaultValue(true)]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { this.SetPropertyValue("ShowBorders", value); }
        }

        /// <summary>
        /// Read-only in the grid. It names the attributes slot of a layout definition; when empty,
        /// the DescriptionsLayout default comes from the designer settings instead of the layout.
        /// </summary>
        [NodePropertyDefinition, DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Allowed values are Left or Top. The default is resolved in GetDefaultValue and
        /// recomputed when the parent changes.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public String DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { this.SetPropertyValue("DescriptionsLayout", value); }
        }
        #endregion
        #region Container section related properties

        /// <summary>
        /// The default is Right under a grid or multiple selection parent and Left elsewhere.
        /// GetWebForm turns only Center and Right into an align parameter.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        /// <summary>
        /// Read through GetClassType. Its string form is appended after the base container class
        /// when the responsive content is generated.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Appearance")]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        #endregion
        #region SDT section related properties
        /// <summary>
        /// When set, the node contributes an SDT-typed variable and allows SDT children.
        /// GetLevelSDT then returns that variable if no level is chosen.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolved against the designer part's model. It is null when the reference is unset or
        /// when the referenced object is not an SDT, because of the as cast.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                return this.BasedOnSDT == null ? null : this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }

        }

        /// <summary>
        /// An empty level binds the section to the SDT root: GetLevelSDT returns this node's own
        /// variable and the load stub is generated. A non-empty level sends GetLevelSDT up to the
        /// nearest SDT ancestor.
        /// </summary>
        [NodePropertyDefinition, Category("SDT"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }
        #endregion
        #region FormPartsSection related properties

        /// <summary>
        /// The default is computed by WebFormHelper and recomputed whenever a child node is added
        /// or removed.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion FormPartsSection related properties

        /// <summary>
        /// Properties without a case here are always visible. Each generator check casts the root
        /// element to WebFormNode. Example: StartCollapsed is visible only with the
        /// DevelopmentRuntime generator, a non-empty Title, and Collapsible set to true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "StartCollapsed":
                    if (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.DevelopmentRuntime)
                        return false;
                    if (String.IsNullOrEmpty(Title))
                        return false;
                    return Collapsible;

                case "Collapsible":
                case "IconImage":
                    // This is the same rule as StartCollapsed without the Collapsible check, so
                    // IconImage and Collapsible appear as soon as a title is typed.
                    return (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator != WebFormGenerators_Enum.DevelopmentRuntime)
                        ? false
                        : !String.IsNullOrEmpty(Title);

                case "Align":
                    return ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus;

                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Inside a FreeStyleSectionNode, the SDT properties show only once BasedOnSDT
                    // already holds a value; under any other parent they always show.
                    return (this.Parent is FreeStyleSectionNode) ? this.BasedOnSDT != null : true;

                case "ShowBorders":
                case "ResponsiveSizes":
                case "SectionClass":
                    // Borders, responsive sizes and section class are offered only for the
                    // DevelopmentRuntime generator.
                    return (((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).WebFormGenerator == WebFormGenerators_Enum.DevelopmentRuntime);
            }
            return true;
        }

        /// <summary>
        /// Gets the default value for a property.
        /// </summary>
        /// <param name="propertyName">Property Name.</param>
        /// <param name="properties">Property bag.</param>
        /// <returns>True if a default value was resolved.</returns>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            // A property without a case here throws a WebPanelDesignerException naming the
            // property and this node's path. Every property marked with a default-value resolver
            // therefore needs a case.
            switch (propertyName)
            {
                case "Align":
                    if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // With no layout slot, the value comes from the designer settings of the part;
                    // with a slot, it comes from the matching layout definition.
                    if (String.IsNullOrEmpty(LayoutSlotName))
                    {
                        WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Returns false only when the resolved value is null, for example when the settings
            // hold no DescriptionsLayout.
            return (value != null);
        }

        /// <summary>
        /// Walks up to the LayoutContentNode ancestor and takes the first attributes slot of its
        /// layout definition whose InternalName equals LayoutSlotName. It returns that slot's
        /// DefaultDescriptionsLayout, or "Top" when no slot matches.
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode attNode = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            return attNode == null ? "Top" : attNode.DefaultDescriptionsLayout;
        }

        #region IWebFormGenerator members
        public String[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by WebFormHelper for this node.
            return WebFormHelper.GetRowsCells(this);
        }
        /// <summary>
        /// Builds a one-column table: an optional alignment, an optional title row holding a text
        /// block named after the TitleTextblock control, and a final row that WebFormHelper fills
        /// with the section's children. For example, Align Right with Title "Customer" gives an
        /// aligned table with two rows; without a title it has one row.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            Dictionary<string, object> parameters;
            string title = "";

            sb = new StringBuilder();
            parameters = new Dictionary<string, object>();
            // Left, or any other value, adds no align parameter, so the table uses its default
            // alignment.
            if (this.Align == AlignEnum.Center)
                parameters.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                parameters.Add("align", "right");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, parameters));
            if (!String.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(title);
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            return sb.ToString();
        }
        #endregion IWebFormGenerator members

        #region IAbstractWebFormGenerator members
        /// <summary>
        /// Under the DevelopmentRuntime generator, the component user control is validated first.
        /// On failure, every OutputError is sent to the output service and an exception stops
        /// generation. The card helper then writes the opening wrapper from the control's qualified
        /// name, this section's content, and the closing wrapper; other generators skip the
        /// validation.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = null;

            WebFormNode root = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;

            if (root.WebFormGenerator == WebFormGenerators_Enum.DevelopmentRuntime)
            {
                OutputMessages messages = new OutputMessages();
                if (!Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, messages, new FormDesignerPosition(this)))
                {
                    foreach (OutputError error in messages.OfType<OutputError>())
                    {
                        CommonServices.Output.Add(error);
                    }
                    throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
                }
            }

            sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);
            GetAttributesComponentContentWebForm(webFormPart, sb);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Adds the container table's control name to the root's NonDeletableTables, then has
        /// WebFormHelper write the responsive content for that table with this node's
        /// ResponsiveSizes. It is shared by the abstract form and the layout transformation.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string tableName;

            tableName = this.GetControlNameFromId("AttributesContainerTable");
            (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(tableName);

            // With an empty SectionClass only the base class is used; otherwise the two are joined
            // with a space, e.g. "LanviRaTable_TabularContentContainer Highlight".
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, string.IsNullOrEmpty(SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + SectionClass.ToString(), this.ResponsiveSizes, this, ref sb, webFormPart);
        }
        #endregion

        #region Layout methods

        /// <summary>
        /// Control name of the ResponsiveTable_ContainerNode control declared on the class, used as
        /// the outer container when this section is placed into a layout.
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IComponent implementation

        /// <summary>
        /// True when any descendant Variable node, matched by the XPath .//Variable, is not
        /// read-only. A section with no variables, or with only read-only ones, gives false.
        /// </summary>
        bool ICardComponent.ContainsEditableForm
        {
            get
            {
                return this.SelectElements<VariableNode>(".//Variable").Any(v => !v.Readonly);
            }
        }
        #endregion

        #region IDynamicLayoutContentNode implementation

        /// <summary>
        /// Wraps the section content in a one-cell responsive table and parses it, so the generated
        /// markup must be well-formed XML or LoadXml throws. Each node matched by the slot's XPath
        /// gets the same inner content and has its controlName set to the container's name. When
        /// nothing matches, the xml is left unchanged.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb;
            string content;
            LayoutDefinitionAttributesNode attributes;
            XmlNodeList nodes;

            sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>(), sb);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

            // Only the inner XML of the parsed wrapper is kept. The matched layout node takes the
            // wrapper's place by receiving the container control name.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            content = doc.DocumentElement.InnerXml;

            attributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            nodes = xml.SelectNodes(attributes.AttributesTableXpathSearchExpression);

            foreach (XmlNode node in nodes)
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = content;
            }
        }

        /// <summary>
        /// HTML counterpart of ApplyTransformation. It injects the inner XML of GetWebForm's table
        /// into the nodes found by the slot's HTML XPath and sets their "id" rather than
        /// "controlName".
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string content;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
            content = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            XmlNodeList nodes = htmlForm.SelectNodes(attributes.AttributesTableHTMLXpathSearchExpression);

            foreach (XmlNode node in nodes)
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = content;
            }
        }

        /// <summary>
        /// Maps the slot control named from its "Action" id to this node's container control name.
        /// The indexer overwrites any earlier entry for that key, and the other two maps are left
        /// untouched.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName); ;
            controlNameMap[attributes.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariablesGenerator Members
        /// <summary>
        /// Returns the list of variables in the node
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            SDT sdt;
            Variable sdtVariable;

            // Yields a single variable only when the node is bound to an SDT. The variable is
            // typed as that SDT through ATTCUSTOMTYPE and tied to the SDTVariable definition,
            // whose declared name pattern is {InternalName}_SDT. An unbound node yields nothing.
            if (this.BasedOnSDT != null)
            {
                sdtVariable = new Variable(varPart);
                sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
        }
        #endregion IVariablesGenerator Members

        #region IMethodsGenerator Members
        /// <summary>
        /// Generates the code of the UserSDTLoad method
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Produces the stub only for an SDT bound at its root level. It returns null when the
            // node is unbound or a level is set, which matches GetLevelSDT resolving a level
            // through the parent SDT node instead of this node's variable.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel)) return null;
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, (FormDesignerPart)this.FormDesignerPart);
        }

        #endregion IMethodsGenerator Members

        #region Methods to handle SDTLevel
        internal string BasedOnSDTVariableName()
        {
            // Name of the variable declared by SDTVariable and produced in GetVariables.
            return GetVariableNameFromId("SDTVariable");
        }
        /// <summary>
        /// Returns the SDT expression that children of this section read. A root-level binding
        /// gives this node's own variable. Otherwise the nearest SDT ancestor decides: a grid gives
        /// its main SDT, and an attributes section recurses, so an unbound section nested in a
        /// section bound at root gets the outer section's variable. Any other ancestor throws,
        /// naming this node and the SDT element.
        /// </summary>
        internal string GetLevelSDT()
        {
            BaseDesignerNode node;
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (node is BaseGridNode)
            {
                return ((BaseGridNode)node).GetMainSDT();
            }
            if (node is AttributesNode)
            {
                return ((AttributesNode)node).GetLevelSDT();
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }
        #endregion

        public override int GetHelpPageId()
        {
            // The help page depends only on whether the parent is a grid.
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            else
            {
                return 19925;
            }
        }

        //Method used to generate abstract attributes from Component.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null list adds nothing. Each candidate becomes one child, appended in list order
            // with Visible taken from VisibleDefault. When the node is bound to an SDT, candidates
            // become SDTVariableNodes named by the candidate and useAttributes is ignored.
            // Otherwise useAttributes chooses between AttributeNode and VariableNode.
            if (candidateAttributes != null)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {  // Attributes or Variables getted from external object

                    if (this.BasedOnSDT == null) // Variables or Attributes
                    {
                        if (useAttributes)
                        {   // Attributes

                            AttributeNode attribute = new AttributeNode(this, this.FormDesignerPart);
                            // The attribute is referenced by the object key of the candidate's
                            // BasedOn.
                            attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);   // Is an attribute
                            attribute.Visible = att.VisibleDefault;
                            this.AddNewChild(attribute);
                        }
                        else
                        {
                            //Variables
                            VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
                            // A variable child copies BasedOn as it is, instead of turning it into
                            // an object reference as the attribute branch does.
                            variableNode.BasedOn = att.BasedOn;
                            variableNode.Visible = att.VisibleDefault;
                            this.AddNewChild(variableNode);
                        }
                    }
                    else
                    {  // SDT variables
                        SDTVariableNode variableNode = new SDTVariableNode(this, this.FormDesignerPart);
                        // SDT children are matched by the candidate's Name, read as a field of the
                        // bound SDT.
                        variableNode.Field = att.Name;
                        variableNode.Visible = att.VisibleDefault;
                        this.AddNewChild(variableNode);

                    }
                }
            }
        }
    }
}
