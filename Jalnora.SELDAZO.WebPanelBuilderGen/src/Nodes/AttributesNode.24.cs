/*
 * Defines a designer node for a section of attributes and variables in a web panel form, and turns
 * it into form markup for the classic and responsive generators. Each property reads and writes
 * through the base property bag, while IsVisibleProperty and GetDefaultValue decide which
 * properties are shown and what they default to, mostly from the root WebFormNode's generator and
 * from the parent node. GetWebForm emits a titled table for the classic form. GetAbstractWebForm
 * and the ApplyTransformation methods emit the responsive container, and the latter splice it into
 * the layout-definition slot named by LayoutSlotName. When BasedOnSDT is set, the node declares an
 * SDT-typed variable and offers SDT fields as children, and nested sections find their SDT
 * variable through GetLevelSDT.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Interfaces;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Framework.Roles;
using Artech.Core.UI;
using Artech.Core.UI.List;
using Artech.GXplorer.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesEditors;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UiTypeEditors;



using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractNodes.InferrableContentNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_LoadSDT({InternalName})'", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// Lists the child node types a user may add under this section. The first twenty types are
        /// always offered; the SDT-related ones depend on whether this node or an enclosing
        /// free-style grid is bound to an SDT.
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

            // A section bound to an SDT also accepts SDT field nodes and nested AttributesNode
            // sections. Nested sections then resolve their SDT variable through GetLevelSDT on
            // this node.
            if (BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }

            yield break;
        }
        #region Properties

        /// <summary>
        /// A section inside a grid or a multiple-selection node is always captioned "Summary",
        /// whatever its name. Any other section uses its InternalName, or the base caption when the
        /// name is empty.
        /// </summary>
        public override String InternalCaption
        {
            get
            {
                if (Parent is BaseGridNode)
                    return "Summary";

                if (Parent is MultipleSelectionNode)
                    return "Summary";

                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }

        /// <summary>
        /// Supplies the context commands for this node, for adding grids, attribute sets, an SDT or
        /// a multiple selection. Each call builds fresh command instances.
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

            yield break;
        }

        [DefaultValue("")]
        [NodePropertyDefinition]
        public new String Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { base.SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Shown only when IsVisibleProperty allows it, which requires the responsive generator and
        /// a non-empty Title.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [System.ComponentModel.Description("Icon")]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
            set { base.SetPropertyValue("IconImage", value); }
        }

        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return base.GetPropertyValue<bool>("Collapsible"); }
            set { base.SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// Depends on both Title and Collapsible. IsVisibleProperty hides it unless the form is
        /// responsive, Title is non-empty and Collapsible is true.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return base.GetPropertyValue<bool>("StartCollapsed"); }
            set { base.SetPropertyValue("StartCollapsed", value); }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowBorders
        {
            get { return base.GetPropertyValue<bool>("ShowBorders"); }
            set { base.SetPropertyValue("ShowBorders", value); }
        }

        /// <summary>
        /// Read-only in the property grid. It names the LayoutDefinitionAttributesNode slot that
        /// GetDescriptionsLayoutFromLayoutObject and the ApplyTransformation methods look up; an
        /// empty value means the section is not placed in a layout slot.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public String LayoutSlotName
        {
            get { return base.GetPropertyValue<string>("LayoutSlotName"); }
            set { base.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue. A layout slot's default wins when LayoutSlotName
        /// is set; otherwise the designer-wide setting is used.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return base.GetPropertyValue<string>("DescriptionsLayout"); }
            set { base.SetPropertyValue("DescriptionsLayout", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public AlignEnum Align
        {
            get { return base.GetPropertyValue<AlignEnum>("Align"); }
            set { base.SetPropertyValue("Align", value); }
        }

		/// <summary>
		/// GetClassType is called with this node and the property name.
		/// GetAttributesComponentContentWebForm appends the result to the container's base CSS
		/// class.
		/// </summary>
		[Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        #region SDT Properties
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { base.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the BasedOnSDT reference against the current model. The result is null when no
        /// reference is set or when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }

        /// <summary>
        /// An empty level marks this node as the top of an SDT binding. GenerateLoadSDTHelperCode
        /// and GetLevelSDT treat a non-empty level as a nested part of a parent's SDT.
        /// </summary>
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public string BasedOnSDTLevel
        {
            get { return base.GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { base.SetPropertyValue("BasedOnSDTLevel", value); }
        }
        #endregion

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { base.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion Properties

        #region Dependant Properties
        /// <summary>
        /// Every branch that reads the generator casts the form's root element to WebFormNode.
        /// Properties not listed here are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !String.IsNullOrEmpty(Title);

                case "StartCollapsed":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !String.IsNullOrEmpty(Title) && Collapsible;

                // Under a FreeStyleSectionNode the SDT properties are hidden, unless BasedOnSDT
                // already has a value, so an existing binding can still be seen and cleared.
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    return !(Parent is FreeStyleSectionNode) || BasedOnSDT != null;

                case "SectionClass":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                // Align only affects the classic table output built by GetWebForm, so it is shown
                // only for the classic generator. ShowBorders and ResponsiveSizes are shown only
                // for the responsive one.
                case "Align":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;

                case "ShowBorders":
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }

            return true;
        }
        #endregion Dependant Properties

        #region Resolvers
        /// <summary>
        /// Returns true only when a non-null default was produced. Asking for a property without a
        /// resolver throws a WebPanelDesignerException naming the property and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                case "Align":
                    // Summary sections inside a grid or multiple selection default to right
                    // alignment; all others default to left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;

                    break;

                case "DescriptionsLayout":
                    if (String.IsNullOrEmpty(LayoutSlotName))
                    {
                        // With no layout slot, the default comes from the designer settings stored
                        // on the form designer part.
                        var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    else
                    {
                        value = this.GetDescriptionsLayoutFromLayoutObject();
                    }

                    break;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            }

            return value != null;
        }

        /// <summary>
        /// Finds, among the layout definition elements of the enclosing LayoutContentNode, the
        /// attributes slot whose InternalName equals LayoutSlotName. When no slot matches, "Top" is
        /// returned.
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            var slot = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(atts => atts.InternalName == LayoutSlotName);

            return slot == null ? "Top" : slot.DefaultDescriptionsLayout;
        }
        #endregion Resolvers

        #region Generation

        /// <summary>
        /// Delegates to WebFormHelper, which builds the row and cell layout of this section.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the classic markup: an outer table, an optional title row, then one row holding
        /// the generated attributes. For example, Align Right adds align="right" to the options;
        /// Left adds no align option at all.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> formatOptions = new Dictionary<string, object>();

            if (Align == AlignEnum.Center)
                formatOptions.Add("align", "center");
            else if (Align == AlignEnum.Right)
                formatOptions.Add("align", "right");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, formatOptions));

            // The title row, with a TextBlock named after the TitleTextblock control, is emitted
            // only for a non-empty Title.
            if (!String.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the responsive attribute content between the card component's start and end
        /// markup, so the section renders as a card.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            GetAttributesComponentContentWebForm(webFormPart, sb);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Registers the container table with the root WebFormNode as non-deletable before
        /// generating it, then lets WebFormHelper lay out the children responsively using
        /// ResponsiveSizes.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string tableName = GetControlNameFromId("AttributesContainerTable");
            var ntd = ((WebFormNode)FormDesignerPart.RootElement);
            ntd.NonDeletableTables.Add(tableName);

            string tableClass;
            // An empty SectionClass leaves the base class alone. A class "Foo" yields
            // "LanviRaTable_TabularContentContainer Foo", separated by one space.
            if (string.IsNullOrEmpty(SectionClass.ToString()))
            {
                tableClass = ("LanviRaTable_TabularContentContainer");
            }
            else
            {
                tableClass = ("LanviRaTable_TabularContentContainer " + SectionClass.ToString());
            }

            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, tableClass, ResponsiveSizes, this, ref sb, webFormPart);
        }

        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Builds a one-cell responsive table around the attributes content, then copies the inner
        /// XML of that table into each node of the layout XML that the matching slot's XPath
        /// selects. LoadXml throws an XmlException if the built markup is not well-formed XML.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            // Only the inner XML is kept, so the outer table element itself is dropped and its row
            // and cell become the content of each target node.
            string content = doc.DocumentElement.InnerXml;

            // The slot is looked up by InternalName equal to LayoutSlotName; the first match is
            // used.
            LayoutDefinitionAttributesNode slot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode n in xml.SelectNodes(slot.AttributesTableXpathSearchExpression))
            {
                // Each target node is renamed to this node's container control, then its content
                // is replaced.
                WebLayoutHelper.SetProperty(n, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                n.InnerXml = content;
            }
        }

        /// <summary>
        /// Same splice as ApplyTransformation, but for the HTML form. It uses the classic
        /// GetWebForm markup and the slot's HTML XPath, and sets the id of each target node.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string content = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode slot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            foreach (XmlNode n in htmlForm.SelectNodes(slot.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(n, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                n.InnerXml = content;
            }
        }

        /// <summary>
        /// Maps the slot's "Action" control name to this section's container control name, so the
        /// layout's placeholder control resolves to this node. An existing entry with the same key
        /// is overwritten.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode slot = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[slot.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion
        #region Variables

        /// <summary>
        /// Declares at most one variable. It is declared only when BasedOnSDT is set, and its
        /// custom type is the referenced SDT. The "SDTVariable" id ties it to the VariableDef on
        /// the class, whose name template is {InternalName}_SDT.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varsPart);

                SDT basedOnSDT = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;

                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject((KBObject)basedOnSDT, eDBType.GX_SDT));

                yield return new FormVariable(sdtVar, "SDTVariable");
            }
        }

        #endregion

        #region Methods implementation

        /// <summary>
        /// Supplies the body of the "UserSDTLoad" subroutine declared by the MethodDef attribute.
        /// Returning null gives no generated body.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Only a top-level SDT section, with BasedOnSDT set and an empty level, gets a
            // placeholder comment for loading its SDT variable. Nested levels are filled through
            // the parent's SDT.
            if (BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel))
                return null;

            return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        /// <summary>
        /// No parameters are generated for the methods this node declares.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-edited parameters of these methods are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion Methods implementation

        /// <summary>
        /// Delegates to the card component helper, which appends the initialization code for this
        /// node using the form designer part.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
           CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return (string)GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Returns the name of the SDT variable that this section's fields belong to. A top-level
        /// SDT section returns its own variable. Any other section asks its nearest SDT parent: a
        /// grid returns its main SDT, a nested section recurses. For example, a section with level
        /// "Items" inside a section bound to an SDT with an empty level returns the outer section's
        /// variable name.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            else
            {
                var parent = CommonHelpers.GetParentSDTNode(this);

                if (parent is BaseGridNode)
                {
                    return ((BaseGridNode)parent).GetMainSDT();
                }
                else if (parent is AttributesNode)
                {
                    return ((AttributesNode)parent).GetLevelSDT();
                }

                // Reached when the parent SDT node is neither a grid nor a section. The message
                // includes InternalName and the SDT element name for BasedOnSdtObject and
                // BasedOnSDTLevel.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
            }
        }

        /// <summary>
        /// A summary section inside a grid opens a different help page from a standalone section.
        /// </summary>
        public override int GetHelpPageId()
        {
            if (Parent is BaseGridNode)
                return 20003;

            return 19925;
        }

        /// <summary>
        /// Adds one child per candidate, in list order; an empty list adds nothing. With BasedOnSDT
        /// set, every candidate becomes an SDTVariableNode whose Field is the candidate's Name, and
        /// useAttributes is ignored. Otherwise useAttributes picks an AttributeNode referencing the
        /// candidate's BasedOn object or a VariableNode based on it.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (var candidateAttribute in candidateAttributes)
            {
                if (BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode att = new AttributeNode(this, this.FormDesignerPart);
                        att.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        // Each new child copies the candidate's VisibleDefault, so
                        // hidden-by-default attributes are added but not shown.
                        att.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(att);
                    }
                    else
                    {
                        VariableNode varnode = new VariableNode(this, this.FormDesignerPart);
                        varnode.BasedOn = candidateAttribute.BasedOn;
                        varnode.Visible = candidateAttribute.VisibleDefault;
                        this.AddNewChild(varnode);
                    }
                }
                else
                {
                    SDTVariableNode varnode = new SDTVariableNode(this, this.FormDesignerPart);
                    varnode.Field = candidateAttribute.Name;
                    varnode.Visible = candidateAttribute.VisibleDefault;
                    this.AddNewChild(varnode);
                }
            }
        }
    }
}
