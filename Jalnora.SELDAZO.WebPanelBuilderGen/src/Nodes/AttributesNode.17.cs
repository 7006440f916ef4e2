/*
 * Describes a form section that holds attributes, variables, grids, actions and other child nodes,
 * and can be bound to an SDT or to one of its levels. Each property reads and writes the node's
 * property bag, and IsVisibleProperty and GetDefaultValue decide which properties show and what
 * they default to, based on the root WebFormNode's generator and on the parent node. Markup is
 * produced in three ways: GetWebForm builds a classic table, GetAbstractWebForm wraps responsive
 * content between the card helper's start and end fragments, and the two ApplyTransformation
 * methods write generated markup into the layout slot named by LayoutSlotName. When BasedOnSDT is
 * set, the node also emits its SDT variable and a load-method stub, and the children it infers are
 * SDT fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Packages.Editors.UI.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Reflection;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Patterns;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Auto, ControlVisibilityType_Enum.DontCreateInformation, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Auto, ControlVisibilityType_Enum.DontCreateInformation, "{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Global, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCreateInformation, "TextBlock_Attributes_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
		/// <summary>
		/// Yields the fixed set of child node types, then adds SDT-specific types depending on how
		/// this section is bound.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(VariableNode);
            yield return typeof(AttributeNode);
            yield return typeof (GroupNode);
            yield return typeof (ColumnsNode);
            yield return typeof (TabsNode);
            yield return typeof(LineSeparatorNode);
            yield return typeof(ActionNode);
            yield return typeof(ActionGroupNode);
            yield return typeof (TextBlockNode);
            yield return typeof(FreeStyleGridNode);
            yield return typeof(GridNode);
            yield return typeof (LayoutGridNode);
            yield return typeof(LayoutContentNode);
            yield return typeof(WebComponentNode);
            yield return typeof (ActionsNode);
            yield return typeof(EmbeddedPageNode);
            yield return typeof (ImageNode);
            yield return typeof(MultipleSelectionNode);
            yield return typeof(UserRegionNode);
            yield return typeof(QueryViewerNode);
            // An SDT-based section accepts SDT fields and nested AttributesNode sections, which
            // can bind to levels. A section without its own SDT accepts SDT fields only when its
            // grandparent is a FreeStyleGridNode that has a GridSDT. Otherwise neither type is
            // offered.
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
        /// Yields new command instances on every enumeration, so callers never share command state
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


        /// <summary>
        /// Inside a grid or a multiple selection, the caption is always "Summary", whatever the
        /// name. Elsewhere the InternalName is used, with the base caption as the fallback when the
        /// name is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }
                else if (!string.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                else return base.InternalCaption;
            }
        }

        /// <summary>
        /// An empty Title also hides Collapsible and IconImage, and GetWebForm then writes no title
        /// row.
        /// </summary>
        [NodePropertyDefinition]
		[DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Shown only under the K2BWebForm generator and only while Title is non-empty, as checked
        /// in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// Also needs Collapsible to be true before it is shown, on top of the conditions for
        /// Collapsible.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("")]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { SetPropertyValue("ShowBorders", value); }
        }

        [NodePropertyDefinition]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        /// <summary>
        /// Names the layout slot this section fills. It is matched against the InternalName of
        /// LayoutDefinitionAttributesNode entries, and an empty value makes DescriptionsLayout
        /// default from the designer settings instead of the layout.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Limited to Left or Top. Its default is recomputed when the parent changes, through the
        /// DescriptionsLayout case of GetDefaultValue.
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

        #region Section Class and basedon properties
        /// <summary>
        /// Appended after the fixed container class when the responsive content is generated.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        /// <summary>
        /// When set, this section owns a global SDT variable, may hold SDTVariableNode and nested
        /// AttributesNode children, and infers SDT fields rather than attributes.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the reference against the designer's model. It is null when no reference is set
        /// or when the object is not an SDT.
        /// </summary>
        public Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }

        /// <summary>
        /// An empty level means the section binds the whole SDT through its own variable. A
        /// non-empty level makes GetLevelSDT resolve the SDT through the parent SDT node, and it
        /// suppresses the load stub.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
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

        #region INodeIsPropertyVisible members
        /// <summary>
        /// Every case except Title and the SDT pair depends on the root WebFormNode's generator.
        /// Align shows only when that generator is not K2BWebForm, while SectionClass, ShowBorders,
        /// ResponsiveSizes and the title options show only when it is. Property names with no case
        /// are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                    bool layoutSlotVisible = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.K2BWebForm;
                    return layoutSlotVisible;
                case "Title":
                    return true;
                case "Collapsible":
                case "IconImage":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BWebForm && !string.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    bool lay2 = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BWebForm;
                    return lay2 && !string.IsNullOrEmpty(Title) && Collapsible;
                case "SectionClass":
                case "ShowBorders":
                    bool fs = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BWebForm;
                    return fs;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a FreeStyleSectionNode, the SDT properties show only once an SDT is
                    // already set. Under any other parent they always show.
                    return this.Parent is FreeStyleSectionNode ? BasedOnSDT != null : true;
                case "ResponsiveSizes":
                    bool lay = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BWebForm;
                    return lay;
            }
            return true;
        }
        #endregion

        #region INodeGetDefaultValue members
        /// <summary>
        /// Returns true only when a non-null default was produced. Any property name without a case
        /// throws, so each property routed here by a default resolver needs its own case.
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
                    // Sections that act as a grid or multiple-selection summary default to right
                    // alignment, and all other sections default to left.
                    value = (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode) ? AlignEnum.Right : AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // A section outside a layout slot takes the designer-wide setting. A slotted
                    // section takes the default declared by its slot in the layout object.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }

        /// <summary>
        /// Searches the UI elements of the nearest LayoutContentNode ancestor for the attributes
        /// slot whose name equals LayoutSlotName. It falls back to "Top" when no slot matches.
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutAttributes = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            return layoutAttributes != null ? layoutAttributes.DefaultDescriptionsLayout : "Top";
        }
        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator members

        /// <summary>
        /// Builds a single-column table: an optional title row, then one row holding the section
        /// content generated by WebFormHelper.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            // Only Right and Center add an align attribute. Left and any other value leave the
            // table with its default alignment.
            switch (Align)
            {
                case AlignEnum.Right:
                    attributes.Add("align", "right");
                    break;
                case AlignEnum.Center:
                    attributes.Add("align", "center");
                    break;
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, attributes));
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append(@"<TR><TD>");
                // The title text block takes its control name from the TitleTextblock definition,
                // whose pattern is "TextBlock_Attributes_{InternalName}", and it uses the
                // TextBlock_Subtitle class.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));
                sb.Append("</TD></TR>");
            }

            sb.Append(@"<TR><TD>");
            // The helper receives the builder by reference and appends the child content into this
            // same cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }


        /// <summary>
        /// The responsive content is written between the start and end fragments that the card
        /// component helper appends, so the three calls must stay in this order.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            #region Processing of abstract
            StringBuilder result = new StringBuilder();
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(result, this);
            GetAttributesComponentContentWebForm(webFormPart, result);

            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(result);
            #endregion


            return result.ToString();
        }

        /// <summary>
        /// Shared by GetAbstractWebForm and ApplyTransformation. The container table name, from the
        /// pattern "AttributesContainerTable_{InternalName}", is registered in the root form's
        /// NonDeletableTables before the content is generated.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string table = (string)GetControlNameFromId("AttributesContainerTable");
            (FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(table);

            // Appends the user's section class to the fixed base class. For example, a
            // SectionClass of "MyCls" gives "LanviRaTable_TabularContentContainer MyCls"; an
            // empty one gives only the base class.
            string containerClass =
                !string.IsNullOrEmpty(this.SectionClass.ToString())
                    ? "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString()
                    : "LanviRaTable_TabularContentContainer";
            // The builder is passed by reference, so the responsive markup lands after whatever
            // the caller has already appended.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(table, containerClass, ResponsiveSizes, this, ref sb, webFormPart);
        }
        #endregion

        #region IWebFormLayoutGenerator

        /// <summary>
        /// Returns the name produced by the ResponsiveTable_ContainerNode definition, whose pattern
        /// is just "{InternalName}".
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Wraps the responsive content in a one-row, one-cell responsive table and parses it as
        /// XML, so the generated markup must be well-formed. Only the root element's inner XML is
        /// kept. That inner markup then replaces the content of every node the slot's XPath
        /// matches, and each of those nodes takes the container's controlName, so the slot node
        /// stands in for the dropped outer table.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Picks the layout slot whose name equals LayoutSlotName. A child of another type
            // yields null from the cast.
            var layoutAtts = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;
            
            StringBuilder div = new StringBuilder();
            div.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            div.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            div.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), div);
            div.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            div.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            div.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(div.ToString());
            // Taking InnerXml drops the outer responsive table element and keeps only its row and
            // cell markup for insertion.
            string attsHtml = doc.DocumentElement.InnerXml;

            XmlNodeList attnodes = xml.SelectNodes(layoutAtts.AttributesTableXpathSearchExpression);
            // If several nodes match the expression, each one receives the same markup and the
            // same controlName.
            foreach (XmlNode node in attnodes)
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = attsHtml;
            }
        }

        /// <summary>
        /// Plays the same role for the HTML form, but it inserts the classic GetWebForm table
        /// instead of the responsive content. It uses the slot's HTML XPath and sets the id
        /// attribute rather than controlName.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            var layoutAtts = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionAttributesNode;

            XmlDocument doc = new XmlDocument();
            // As in ApplyTransformation, parsing the markup and taking the root element's InnerXml
            // drops the outer table element.
            doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string attsHtml = doc.DocumentElement.InnerXml;

            XmlNodeList attnodes = htmlForm.SelectNodes(layoutAtts.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode node in attnodes)
            {
                WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = attsHtml;
            }
        }

        /// <summary>
        /// Maps the slot's "Action" control name to this section's container control name, so later
        /// renaming replaces the slot placeholder with this node's table. The indexer overwrites
        /// any earlier entry for that key, and the other maps are left unchanged.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var layoutAtts = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode;
            controlNameMap[layoutAtts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IVariablesGenerator members
        /// <summary>
        /// Yields at most one variable, and only when an SDT is set. Its custom type is built from
        /// the referenced SDT, and the "SDTVariable" id ties it to the global variable definition
        /// whose pattern is "{InternalName}_SDT".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != (KBObjectReference)null)
            {
                Variable variable = new Variable(varsPart);
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, eDBType.NULL));
                FormVariable var = new FormVariable(variable, "SDTVariable");
                yield return var;
            }
        }
        #endregion

        #region IMethodsGenerator members
        /// <summary>
        /// Supplies the body for the UserSDTLoad user method. It returns null when there is no SDT
        /// or when the section is bound to a level, because only a whole-SDT section owns a
        /// variable to load.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT==null || !String.IsNullOrEmpty(BasedOnSDTLevel))
                return null;
            return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        /// <summary>
        /// UserSDTLoad takes no generated parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Parameters the user has edited on these methods are not preserved.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Initialization is fully delegated to the card component helper, which receives both this
        /// node and its designer part.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        /// <summary>
        /// Resolves the name of the SDTVariable definition for this node.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Finds the SDT expression this section reads from. A whole-SDT section returns its own
        /// variable. A level section asks its nearest SDT-bound ancestor: a grid returns its main
        /// SDT, and an AttributesNode recurses. For example, a level section nested directly inside
        /// a whole-SDT section returns the outer section's variable name. Any other ancestor
        /// throws, naming the section and the SDT element.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            else
            {
                var parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
                if (parent is BaseGridNode)
                {
                    return ((BaseGridNode)parent).GetMainSDT();
                }
                else if (parent is AttributesNode)
                {
                    return ((AttributesNode)parent).GetLevelSDT();
                }
                else
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

        /// <summary>
        /// Grid summary sections point to a different help page than standalone sections.
        /// </summary>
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

        #region Common public methods
        /// <summary>
        /// Adds one child per candidate, in list order, with visibility taken from each candidate's
        /// VisibleDefault. Without an SDT, useAttributes chooses between AttributeNode children
        /// that reference the candidate's BasedOn object and VariableNode children based on it.
        /// With an SDT, useAttributes is ignored and each candidate becomes an SDTVariableNode that
        /// refers to its field by name. An empty list adds nothing.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (var att in candidateAttributes)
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
                    #region Item from Attributes is from SDT
                    SDTVariableNode sdt = new SDTVariableNode(this, this.FormDesignerPart);
                    sdt.Field = att.Name;
                    sdt.Visible = att.VisibleDefault;
                    this.AddNewChild(sdt);
                    #endregion
                }
            }
        }
        #endregion
    }
}
