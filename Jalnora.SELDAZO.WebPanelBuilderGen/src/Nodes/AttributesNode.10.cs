/*
 * Describes one section of a web panel designer tree that holds field-like children and turns them
 * into form markup. Its child types, its commands and its property visibility depend on where it
 * sits: under a grid or multiple selection, under a free-style section or grid, or bound to an SDT
 * through BasedOnSDT and BasedOnSDTLevel. Its generators emit either a classic HTML table
 * (GetWebForm) or responsive card markup (GetAbstractWebForm and ApplyTransformation), and both
 * rely on WebFormHelper to render the children. The layout transformation methods use
 * LayoutSlotName to find the matching slot in a layout definition, then write this node's markup
 * into the XML nodes that slot's XPath selects. All property values go through the inherited
 * GetPropertyValue/SetPropertyValue bag. Control and variable names come from ids that also appear
 * in the class's ControlDef and VariableDef attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.WebLayout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.WebLayout;
using System.ComponentModel.Design;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Instance, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Instance, "{InternalName}_SDT", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Implementable, MethodVisibilityType_Enum.NotVisible, "'U_LoadSDT({InternalName})'", true)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        #region Properties
        /// <summary>
        /// The child types are produced lazily, so BasedOnSDT and the parent chain are read when
        /// the sequence is enumerated, not when this method is called. The first twenty types are
        /// always offered.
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

            if (this.BasedOnSDT != null)
            {
                // A node bound to an SDT may hold SDT field children and nested sections, which
                // can each narrow to a level of the same SDT.
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
            {
                // Without its own SDT, the node can still hold SDT fields when its grandparent is
                // a free-style grid bound to an SDT. Nested sections are not offered in that case.
                yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Inside a grid or multiple selection the caption is always "Summary", whatever
                // the InternalName. Elsewhere InternalName is used, and base.InternalCaption only
                // when the name is empty.
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                    return "Summary";
                return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName;
            }
        }
        #endregion
        #region Interfaces implementation

        #region ICommand Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Eight commands are returned in this fixed order, and each enumeration creates fresh
            // instances.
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

        #region Properties

        [NodePropertyDefinition, DefaultValue("")]
        public string Title
        {
            // A non-empty Title adds the title row in GetWebForm. Under the Cards generator it
            // also makes IconImage, Collapsible and StartCollapsed visible.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [Description("Icon")]
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition, DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            // IsVisibleProperty shows this only when the Cards generator is in use, Title is
            // non-empty and Collapsible is true, which matches the "Title:Collapsible" resolver
            // chain.
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition, DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("")]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { SetPropertyValue("ShowBorders", value); }
        }


        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            // Read-only. It holds the InternalName of the LayoutDefinitionAttributesNode this
            // section fills. When it is empty, DescriptionsLayout defaults from the designer
            // settings and not from a layout.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        [NodePropertyDefinition(Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            // Limited to Left or Top. The default is resolved through GetDefaultValue when the
            // parent changes.
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                // Read through GetClassType rather than the raw property bag, so the value comes
                // from that helper's resolution of "SectionClass".
                return (ClassType)GetClassType(this, "SectionClass");
            }
            set
            {
                SetPropertyValue("SectionClass", value);
            }
        }

        /// <summary>
        /// Indicates the base SDT for this Attributes node
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            get
            {
                // The 'as' cast yields null when the reference resolves to something other than an
                // SDT, and the result is also null when no reference is set. The lookup uses the
                // designer part's model on every call.
                return (BasedOnSDT != null) ? BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT : null;
            }
        }

        /// <summary>
        /// Indicates the level of the base SDT for this Attributes node
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            // An empty level means the node owns a variable for the whole SDT.
            // GenerateLoadSDTHelperCode and GetLevelSDT both treat only that case as
            // self-contained; with a level set, the data comes from a parent SDT node.
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region IPropertyProvider Members

        /// <summary>
        /// Each listed property has its own rule, and any name not listed is visible. Every
        /// generator check reads the root element as a WebFormNode. For example, with the Cards
        /// generator, Title "Orders" and Collapsible false, Collapsible and IconImage are shown but
        /// StartCollapsed is hidden.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    // Under any generator other than Cards these two stay hidden, even with a
                    // title.
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Cards)
                        return false;
                    return !String.IsNullOrEmpty(Title);

                case "StartCollapsed":
                    return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Cards && !String.IsNullOrEmpty(Title) && Collapsible);

                case "ShowBorders":
                    return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Cards);

                case "Align":
                    // Align only applies to the WorkWithWeb generator, whose classic table output
                    // in GetWebForm turns Align into an align attribute.
                    return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WorkWithWeb);

                case "ResponsiveSizes":
                    return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Cards);

                case "SectionClass":
                    return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Cards);

                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a free-style section the SDT properties show only once a reference
                    // exists. The break then falls through to true for every other parent.
                    if (this.Parent is FreeStyleSectionNode)
                        return this.BasedOnSDT != null;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when a non-null value was produced, which can fail only for
        /// DescriptionsLayout when the settings or the layout slot give null. A name other than the
        /// three handled ones throws WebPanelDesignerException instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Align")
            {
                // Summary sections in grids and multiple selections default to right alignment.
                // This is the same parent test that fixes the caption to "Summary".
                if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
                {
                    value = AlignEnum.Right;
                }
                else
                {
                    value = AlignEnum.Left;
                }
            }
            else if (propertyName == "DescriptionsLayout")
            {
                if (string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    // Without a layout slot, the designer-wide setting is used.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                }
                else
                {
                    value = GetDescriptionsLayoutFromLayoutObject();
                }
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Walks up to the nearest LayoutContentNode, reads its layout definition elements, and
            // takes the first attributes slot whose InternalName equals LayoutSlotName.
            LayoutDefinitionAttributesNode layoutNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault<LayoutDefinitionAttributesNode>(atts => (atts.InternalName == this.LayoutSlotName));

            // A slot that is not found defaults to "Top" instead of failing.
            return (layoutNode == null) ? "Top" : layoutNode.DefaultDescriptionsLayout;
        }
        #endregion

        #region IGetRowsCells members

        public string[][] GetRowsCells()
        {
            // Delegates the cell layout of the children to WebFormHelper, so row and cell rules
            // live there.
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator members

        /// <summary>
        /// Builds a one-column table with an optional title row and one row whose single cell holds
        /// the rendered children. Right and Center add an align attribute, and Left or any other
        /// value adds none. For example, Align Right with Title "Client" yields a table with
        /// align="right" and two rows.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            String title;
            Dictionary<string, object> attributes = new Dictionary<string, object>();

            switch (this.Align)
            {
                case AlignEnum.Right:
                    attributes.Add("align", "right");
                    break;
                case AlignEnum.Center:
                    attributes.Add("align", "center");
                    break;
                default:
                    break;
            }

            // Only the attributes dictionary carries data here; the other arguments are empty
            // strings or null.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

            if (!String.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR>");
                sb.Append("<TD>");
                // The title text block uses the name resolved for the "TitleTextblock" control id
                // and the fixed "TextBlock_Subtitle" class.
                title = (string) this.GetControlNameFromId("TitleTextblock");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(title, "TextBlock_Subtitle", this.Title));
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            
            // The helper appends the children's markup to the same builder passed by reference, so
            // it lands inside the open cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);            

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator members

        /// <summary>
        /// All three calls append to one builder, so their order fixes the order of the markup: the
        /// card start, then the section content, then the card end.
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
        /// Shared by GetAbstractWebForm and ApplyTransformation, so both paths emit the same
        /// responsive content for this section.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string attributesTableControlName;

            // Every call adds the container table's control name to the root WebFormNode's
            // NonDeletableTables before the markup is produced.
            attributesTableControlName = (string)this.GetControlNameFromId("AttributesContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesTableControlName);

            // The base class is always applied. For example, a SectionClass "Foo" gives
            // "LanviRaTable_TabularContentContainer Foo".
            string sectionClass = "LanviRaTable_TabularContentContainer";

            // An empty SectionClass string leaves only the base class.
            if (!String.IsNullOrEmpty(this.SectionClass.ToString()))
            {
                sectionClass += " " + this.SectionClass.ToString();
            }
            
            // The helper renders the children into a responsive table with this control name,
            // class list and ResponsiveSizes, appending through the shared builder.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTableControlName, sectionClass, this.ResponsiveSizes, this, ref sb, webFormPart);
        }

        #endregion

        #region IControlProvider members

        public string ControlResponsiveTable_ContainerNode()
        {
            // Both layout transformations and AddControlsToTransformationMap use this same name
            // for the container that replaces the layout slot.
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IDynamicLayoutContentNode members

        /// <summary>
        /// Builds a responsive table of container, row, cell and content, and parses it as XML so
        /// it must be well-formed with a single root. It then writes the same controlName and the
        /// same children into every layout XML node that the slot's XPath selects; when no node
        /// matches, nothing changes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            // The slot is the first child whose InternalName equals LayoutSlotName. The 'as' cast
            // gives null if that child is not an attributes slot.
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
            string componentTemplate;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            // The web form part is read from the KB object that owns this designer part, not
            // passed in by the caller.
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            // Only the inner XML is kept, because the outer table element is replaced by the
            // matched layout node itself, which receives the container's controlName below.
            componentTemplate = doc.DocumentElement.InnerXml;

            IEnumerator controlNodeList = xml.SelectNodes(atts.AttributesTableXpathSearchExpression).GetEnumerator();

            while (controlNodeList.MoveNext())
            {
                XmlNode controlNode = (XmlNode)controlNodeList.Current;

                WebLayoutHelper.SetProperty(controlNode, "controlName", GetControlNameFromId("ResponsiveTable_ContainerNode"));

                //Add children
                controlNode.InnerXml = componentTemplate;
            }
        }

        /// <summary>
        /// Mirrors ApplyTransformation for the HTML form. It uses the classic GetWebForm table
        /// instead of the responsive content, the slot's HTML XPath expression, and an "id"
        /// property instead of "controlName".
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string componentTemplate = this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(componentTemplate);
            // As in ApplyTransformation, the outer table element is dropped and only its rows go
            // into each matched node.
            componentTemplate = doc.DocumentElement.InnerXml;

            IEnumerator controlNodeList = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression).GetEnumerator();

            while (controlNodeList.MoveNext())
            {
                XmlNode controlNode = (XmlNode)controlNodeList.Current;

                WebLayoutHelper.SetProperty(controlNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));

                //Add children
                controlNode.InnerXml = componentTemplate;
            }
        }
        #endregion

        #region IRelocableControl members

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

            // The indexer overwrites any earlier entry for the slot's "Action" control name
            // instead of throwing on a duplicate key. The other three maps are left unchanged.
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // A section without an SDT contributes no variables. The sequence is lazy, so the
            // check runs when it is enumerated.
            if (this.BasedOnSDT == null)
                yield break;

            Variable v = new Variable(varPart);

            // The variable's custom type is built from the resolved SDT object. It is tagged
            // "SDTVariable", the same id that BasedOnSDTVariableName uses to look up its name.
            v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));

            yield return new FormVariable(v, "SDTVariable");
        }

        #endregion

        #region IMethodsGenerator members

        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Only a section bound to the whole SDT, with an empty level, gets the load stub.
            // Returning null yields no code for level-bound or unbound sections.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            // The stub is a single comment line naming the SDT variable; for a resolved name X it
            // is "// Load content in SDT X".
            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // This node adds no parameters to its generated methods.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returning false means user-supplied parameters are not kept for these methods.
            return false;
        }
        #endregion

        #region ICardComponent members

        /// <summary>
        /// Add all the initilization source code for card components(WebComponentNode, ImageNode, AttributesNode, GridNode) events and elements.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            // Event and element initialization for the card is left entirely to the shared card
            // helper, with this node and its designer part.
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }
        #endregion

        #region CodeProviders members
        internal string BasedOnSDTVariableName()
        {
            // The name comes from the "SDTVariable" id, which is the variable that GetVariables
            // creates.
            return (string)GetVariableNameFromId("SDTVariable");
        }

        internal String GetLevelSDT()
        {
            // A root-bound section answers with its own variable. A section that has an SDT but a
            // non-empty level still defers to its SDT parent below.
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();

            // Otherwise the nearest SDT-bearing ancestor decides. A grid answers with its main
            // SDT, and an attributes section repeats this same resolution upward.
            var parentSDTNode = CommonHelpers.GetParentSDTNode(this);

            if (parentSDTNode is BaseGridNode)
                return ((BaseGridNode)parentSDTNode).GetMainSDT();
            else if (parentSDTNode is AttributesNode)
                return ((AttributesNode)parentSDTNode).GetLevelSDT();
            else
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }
        #endregion

        #region Help methods

        public override int GetHelpPageId()
        {
            // Returns one help page id when the parent is a grid and the other in every other
            // case.
            if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        /// <summary>
        /// Adds one child per candidate, in list order, with visibility copied from VisibleDefault.
        /// An empty list adds nothing, and no duplicate check is done here. Without an SDT,
        /// useAttributes selects attribute children that reference the candidate's object key or
        /// variable children based on it. With an SDT, useAttributes is ignored.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                        attributeNode.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        attributeNode.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {
                        VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
                        variableNode.BasedOn = candidateAttribute.BasedOn;
                        variableNode.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(variableNode);
                    }
                }
                else
                {
                    SDTVariableNode SDTVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
                    // In the SDT case only the candidate's Name is used, as the field of the new
                    // SDT field node.
                    SDTVariableNode.Field = candidateAttribute.Name;
                    SDTVariableNode.Visible = candidateAttribute.VisibleDefault;
                    this.AddNewChild(SDTVariableNode);
                }
            }
        }
        #endregion

        #endregion
    }
}
