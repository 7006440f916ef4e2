/*
 * Models a form section that holds attributes, variables and other child nodes in the web panel
 * designer. Its properties live in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide which ones the property grid shows and how missing values are filled,
 * based on the root form's generator and on the parent node. GetWebForm renders the classic HTML
 * table. GetAbstractWebForm and the ApplyTransformation methods render the responsive card
 * version, and the transformation methods splice it into the layout slot named by LayoutSlotName.
 * When BasedOnSDT is set, the node also contributes a collection variable and a load-method stub,
 * and generated children become SDT field nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Components;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LogUtils;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanels;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, 
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.DIV,
        ControlVisibilityType_Enum.Transformation, "{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Label, 
		ControlVisibilityType_Enum.Transformation, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.DIV, 
		ControlVisibilityType_Enum.Transformation, "AttributesContainerTable_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.CodeBehind,
                  "{InternalName}_SDT", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, 
        INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, 
        IDynamicLayoutContentNode, ICardComponent
    {
        #region Abstract methods implementation
        /// <summary>
        /// Child types the designer lets the user add under this node. Because this is an iterator,
        /// the SDT-related branch below is re-evaluated on every enumeration, so the allowed set
        /// follows the current BasedOnSDT value and the current parent.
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

            // SDT field children and nested attribute sections are offered only when this node has
            // its own SDT. Without one, SDT field children are still allowed when the grandparent
            // is a free-style grid with GridSDT set, but a nested AttributesNode is not.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode &&
                (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Inside a grid or a multiple-selection node the caption is fixed to "Summary"
                // whatever the name is. Elsewhere the internal name is used, with the base caption
                // as fallback when the name is empty.
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    return "Summary";
                else if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        /// <summary>
        /// Designer commands offered on this node. Fresh command instances are created each time
        /// the sequence is enumerated.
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


        #endregion

        #region Properties

        /// <summary>
        /// Title of the generated container
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            // Each property here reads and writes the property bag entry whose key matches the
            // property name, so renaming a key breaks stored values.
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }


        /// <summary>
        /// Based On image
        /// </summary>
        [System.ComponentModel.Description("Icon")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }

        /// <summary>
        /// Shown only when Title is set; IsVisibleProperty adds the rule that the generator must be
        /// Responsive.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// Its visibility depends on both Title and Collapsible. IsVisibleProperty requires a
        /// Responsive generator, a non-empty Title and Collapsible true before it is shown.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { this.SetPropertyValue("ShowBorders", value); }
        }

        /// <summary>
        /// Read-only in the grid. A non-empty value names the layout definition slot this node
        /// fills; the DescriptionsLayout default and all ApplyTransformation methods look the slot
        /// up by this name.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Restricted to Left or Top. When unset, the value comes from GetDefaultValue and is
        /// resolved again when the parent changes.
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { this.SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [System.ComponentModel.Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            // Reads through GetClassType instead of the plain property lookup used by the other
            // properties, and casts the result to ClassType.
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [System.ComponentModel.Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the SDT reference against the designer model. It yields null when no reference
        /// is set or when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference kbRef = BasedOnSDT;
                return kbRef?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT")]
        [NodePropertyDefinition]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// The default is recomputed by GetDefaultValue whenever a node is added or removed.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// Called by the property grid for each property name. The generator is read from the root
        /// element, which must be a WebFormNode for the casts below to succeed.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Collapsible":
                case "IconImage":
                    // Collapsible and the icon only make sense for a visible title in the
                    // responsive generator. For example, Responsive with Title "Customer" shows
                    // them, while Classic or an empty title hides them.
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                        return false;
                    return !string.IsNullOrEmpty(Title);
                case "ResponsiveSizes":
                // These properties apply only to responsive output, while Align below applies only
                // to classic output.
                case "SectionClass":
                case "ShowBorders":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "Align":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
                case "StartCollapsed":
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                        return false;
                    if (string.IsNullOrEmpty(Title))
                        return false;
                    return Collapsible;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a free-style section, the SDT properties are shown only once an SDT is
                    // already chosen. Under any other parent they are always shown.
                    return this.Parent is FreeStyleSectionNode ? BasedOnSDT != null:true;
                default:
                    return true;
            }
        }
        #endregion

        #region INodeGetDefaultValue
        /// <summary>
        /// Supplies defaults for the properties whose resolver attributes name this node. It
        /// returns true only when a value was produced, and any other property name throws, so a
        /// new resolver attribute needs a matching case here.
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
                    // Summary sections inside grids or multiple selection align right, and all
                    // others align left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // A node bound to a layout slot takes the slot's default; otherwise the
                    // designer-wide setting applies.
                    if (!string.IsNullOrEmpty(LayoutSlotName))
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    else
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
                        propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Get the DescriptionsLayout from the Attribute node in the Layout node
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Searches the enclosing layout content node's definition for an attributes slot with
            // the same internal name. If no slot matches, the fallback is "Top".
            var layoutAttributes = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                    .FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            if (layoutAttributes == null)
            {
                return "Top";
            }
            return layoutAttributes.DefaultDescriptionsLayout;
        }
        #endregion

        #region GetRowsAndCells
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator
        /// <summary>
        /// Classic rendering as one table. Align Left adds no align attribute, while Center and
        /// Right add align="center" or align="right". For example, Title "Customer" with Align
        /// Center gives a centered table with a title row holding a subtitle text block, then a row
        /// with the generated attributes.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> tableAtts = new Dictionary<string, object>();
            if (this.Align == AlignEnum.Center)
                tableAtts.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                tableAtts.Add("align", "right");

            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableAtts));
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string titleTextBlock = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(titleTextBlock);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Responsive rendering as a card: the helper writes the card's opening markup, the
        /// attributes content goes in between, and the helper then closes the card. The start and
        /// end calls must stay paired around the content.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            GetAttributesComponentContentWebForm(webFormPart, sb);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // Registers the container table on the root form's NonDeletableTables each time
            // content is generated.
            string responsiveTableControlName = this.GetControlNameFromId("AttributesContainerTable");

            ((this.FormDesignerPart.RootElement as WebFormNode)).NonDeletableTables.Add(responsiveTableControlName);

            // The container's class list is the fixed table class, plus a space and the section
            // class when its string form is non-empty. For example, section class "Attributes"
            // gives "LanviRaTable_TabularContentContainer Attributes".
            string attributesContainer = "LanviRaTable_TabularContentContainer" +
                (!string.IsNullOrEmpty(this.SectionClass.ToString()) ? (" " + this.SectionClass.ToString()) : string.Empty);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(responsiveTableControlName, attributesContainer,
                this.ResponsiveSizes, this, ref sb, webFormPart);
        }
        #endregion

        #region IApplyTransformations
        /// <summary>
        /// Control name of the outer responsive container, used by the layout transformations as
        /// the id or control name of the replaced slot.
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Builds a one-row, one-cell responsive table around the attributes content and parses it
        /// as XML, so the generated markup must be well formed. It keeps only the root's inner XML
        /// and writes it into every layout node matched by the slot's XPath expression. The slot is
        /// found by LayoutSlotName and must exist and be a LayoutDefinitionAttributesNode, or the
        /// cast and the XPath lookup fail.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(WebLayout.EndTableCell());
            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            string newHtml = doc.DocumentElement.InnerXml;
            var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList refNodes = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
            foreach (XmlNode refNode in refNodes)
            {
                // Each matched node receives the container's control name before its content is
                // replaced, so the slot node itself becomes the outer container.
                refNode.SetProperty("controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                refNode.InnerXml = newHtml;
            }
        }

        /// <summary>
        /// Classic counterpart of ApplyTransformation. It parses the GetWebForm output, drops its
        /// outer table element, and fills each HTML node matched by the slot's HTML XPath
        /// expression, setting that node's id to the container name.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string newHtml = doc.DocumentElement.InnerXml;
            var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList refNodes = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode refNode in refNodes)
            {
                refNode.SetProperty("id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                refNode.InnerXml = newHtml;
            }
        }

        /// <summary>
        /// Maps the layout slot's "Action" control name to this node's container name, overwriting
        /// any existing entry for that key. The slot lookup has the same requirement as in
        /// ApplyTransformation.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
            Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields exactly one collection variable typed from the SDT when BasedOnSDT is set, and
        /// nothing otherwise. The variable is tied to the "SDTVariable" definition, whose name
        /// pattern is "{InternalName}_SDT".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (BasedOnSDT != null)
            {
                Variable var = new Variable(varPart);
                var.SetPropertyValue("ATTCUSTOMTYPE", 
                    Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(BasedOnSdtObject,
                    Jalnora.Genexus.Common.eDBType.COLLECTION));

                yield return new FormVariable(var, "SDTVariable");
            }
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Body for the UserSDTLoad method definition. Only a node with its own SDT and no level
        /// selected gets the placeholder comment naming its SDT variable; in every other case it
        /// returns null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        /// <summary>
        /// Generated methods take no parameters here, and any parameters the user added are not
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
        #endregion

        #region InitializationCode
        /// <summary>
        /// Initialization code is written entirely by the card helper, consistent with the card
        /// markup from GetAbstractWebForm.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
        }
        #endregion

        #region helper method
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Finds the SDT variable expression that this node's fields should read from. A node with
        /// its own SDT and no level answers with its own variable. Otherwise the nearest
        /// SDT-bearing ancestor answers: a grid gives its main SDT, and an attributes node
        /// recurses. For example, a node with a level set, inside an attributes node that has an
        /// SDT and no level, returns the outer node's variable name.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }

            BaseDesignerNode parent = CommonHelpers.GetParentSDTNode(this);

            if (parent is BaseGridNode)
            {
                return (parent as BaseGridNode).GetMainSDT();
            }
            else if (parent is AttributesNode)
            {
                return (parent as AttributesNode).GetLevelSDT();
            }
            // Reached when no ancestor can supply the SDT. The message names this node and the
            // element its SDT and level resolve to.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
                this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        #endregion

        #region IG11574

        /// <summary>
        /// Help page choice depends on whether the section sits inside a grid.
        /// </summary>
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            return 19925;
        }
        #endregion

        /// <summary>
        /// Adds one child per candidate, in list order, and an empty list adds nothing. Without an
        /// SDT, each candidate becomes an AttributeNode referencing the attribute's key or a
        /// VariableNode based on it, chosen by useAttributes. With an SDT, it becomes an SDT field
        /// node keyed by the candidate's name. Every child copies the candidate's default
        /// visibility.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        var node = new AttributeNode(this, base.FormDesignerPart);
                        node.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        node.Visible = candidateAttribute.VisibleDefault;
                        base.AddNewChild(node);
                    }
                    else
                    {
                        var node = new VariableNode(this, base.FormDesignerPart);
                        node.BasedOn = candidateAttribute.BasedOn;
                        node.Visible = candidateAttribute.VisibleDefault;
                        base.AddNewChild(node);
                    }
                }
                else
                {
                    SDTVariableNode node = new SDTVariableNode(this, base.FormDesignerPart);
                    node.Field = candidateAttribute.Name;
                    node.Visible = candidateAttribute.VisibleDefault;
                    base.AddNewChild(node);
                }
            }
        }
    }
}
