/*
 * Describes a designer node for a section of attributes, variables and nested content in a web
 * panel form, and turns that section into generated markup, variables and method stubs. Property
 * values live in the node's property bag. IsVisibleProperty and GetDefaultValue decide which
 * values show in the designer and what defaults they take, based on the parent node, the root form
 * generator and the layout slot. GetWebForm builds the classic table form, while
 * GetAbstractWebForm and ApplyTransformation build the responsive container through
 * GetAttributesComponentContentWebForm. The two transformation methods then paste that markup into
 * the layout slot named by LayoutSlotName. When BasedOnSDT is set, the node contributes one SDT
 * variable, accepts SDT-specific children and resolves its SDT level for nested content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.IO;

using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Controls;
using Jalnora.Common.Helpers.Types;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Types;

using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Helpers1 = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers.SDTMetadata;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Parts;


//Attributes inside one cell inside a grid or inside a free style 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each control, variable and method definition below derives its generated name from the
    /// node's InternalName through the {InternalName} placeholder. The ids this class passes to
    /// GetControlNameFromId and GetVariableNameFromId ("TitleTextblock",
    /// "AttributesContainerTable", "ResponsiveTable_ContainerNode", "SDTVariable") match the first
    /// argument of these definitions.
    /// </summary>
    [NodeDefinitionAttribute
        ("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName"
	)
    ]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.ReadWrite, "{InternalName}_SDT", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Literal, ControlVisibilityType_Enum.ReadWrite, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "AttributesContainerTable_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Output, MethodVisibilityType_Enum.ManuallyWritten, "'U_LoadSDT({InternalName})'", true)]

    ///<summary>
    /// Node to generate a panel of attributes
    ///</summary>
    public class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator,IAbstractWebFormGenerator , INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// This is an iterator, so BasedOnSDT and the parent chain are read when a caller
        /// enumerates the result, not when the method is called. A change to BasedOnSDT therefore
        /// affects the next enumeration.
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

            // Only an SDT-based section may hold SDTVariableNode fields and nested AttributesNode
            // sections. Without its own SDT, the section still accepts SDT fields when its parent
            // sits directly inside a FreeStyleGridNode that has a GridSDT.
            if (BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else
            {
                // The as-cast yields null when the parent is not a BaseDesignerNode, and the null
                // check stops the grandparent test from failing in that case.
                BaseDesignerNode parentNode = Parent as BaseDesignerNode;
                if (parentNode != null && parentNode.Parent is FreeStyleGridNode && (parentNode.Parent as FreeStyleGridNode).GridSDT != null)
                    yield return typeof(SDTVariableNode);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Inside a grid or a multiple selection, the caption is always the fixed word
                // "Summary", even when InternalName is set. Elsewhere the name wins, and the base
                // caption is used only when the name is empty.
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                    return "Summary";
                else if (!String.IsNullOrEmpty(InternalName))
                    return InternalName;
                else
                    return base.InternalCaption;
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Each enumeration creates new command instances, so callers never share command
            // objects between calls.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        //Title
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            // The getter and setter share the key "Title" with the property bag. IsVisibleProperty
            // and the visibility resolvers on other properties refer to the same name, so renaming
            // the key alone would break them.
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        //Icon
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [System.ComponentModel.Description("Icon")]
        public KBObjectReference IconImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("IconImage");
            }
            set
            {
                SetPropertyValue("IconImage", value);
            }
        }

        //Collapsible
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get
            {
                // Collapsible is offered only for the WorkWith generator and only when Title is
                // non-empty, as IsVisibleProperty shows.
                return GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                SetPropertyValue("Collapsible", value);
            }
        }

        //StartCollapsed
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                SetPropertyValue("StartCollapsed", value);
            }
        }


        /*Alignment inside cells*/
        public enum AlignEnum
        {
            /// <summary>
            /// Only Center and Right add an align entry in GetWebForm. Left adds nothing, so the
            /// table keeps its own default alignment.
            /// </summary>
            Left,
            Center,
            Right
        }

        //Align
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get
            {
                // Align is shown only for the Grid3 generator. Its default is Right inside a grid
                // or multiple selection and Left elsewhere.
                return GetPropertyValue<AlignEnum>("Align");
            }
            set
            {
                SetPropertyValue("Align", value);
            }
        }

        //ShowBorders
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("")]
        public bool ShowBorders
        {
            get
            {
                return GetPropertyValue<bool>("ShowBorders");
            }
            set
            {
                SetPropertyValue("ShowBorders", value);
            }
        }

        //LayoutSlotName
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get
            {
                // LayoutSlotName is read-only in the property grid. It is matched against the
                // InternalName of a LayoutDefinitionAttributesNode to find the slot. When it is
                // non-empty, it also switches the DescriptionsLayout default to the layout's
                // value.
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }
        //aplies only to free style grid 
		//DescriptionsLayout
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get
            {
                // The accepted values are Left and Top. When no value is stored, GetDefaultValue
                // supplies one.
                return GetPropertyValue<string>("DescriptionsLayout");
            }
            set
            {
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

        //SectionClass
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                // The getter goes through GetClassType with this node and the key, while the
                // setter stores the ClassType value as given.
                return GetClassType(this, "SectionClass");
            }
            set
            {
                SetPropertyValue("SectionClass", value);
            }
        }

        //BasedOnSDT
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                // A non-null reference changes the allowed children, makes GetVariables emit the
                // SDT variable and lets GetLevelSDT and GenerateLoadSDTHelperCode use this node's
                // own variable.
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                SetPropertyValue("BasedOnSDT", value);
            }
        }

        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get
            {
            	// A missing reference gives null. The as-cast also gives null when the resolved
            	// object is not an SDT, so callers must handle null in both cases.
            	Jalnora.Architecture.Common.Objects.KBObjectReference __objRef = this.BasedOnSDT;
            	return (__objRef == null ? null : __objRef.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.SDT;
            }
        }

        //BasedOnSDTLevel
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT")]
        public string BasedOnSDTLevel
        {
            get
            {
                // An empty level together with a set BasedOnSDT means the section works on its own
                // SDT variable, as GetLevelSDT and GenerateLoadSDTHelperCode both test.
                return GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set
            {
                SetPropertyValue("BasedOnSDTLevel", value);
            }
        }

        //ResponsiveSizes
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                // When no value is stored, GetDefaultValue computes one through WebFormHelper for
                // this node.
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Most answers depend on the generator of the root element, which the direct cast requires
        /// to be a WebFormNode. For example, with WorkWith, Title "Customer" and Collapsible false,
        /// StartCollapsed is hidden while Collapsible and IconImage are shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Title":
                    return true;

                case "Collapsible":
                    return (((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.WorkWith) && !String.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    return (((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.WorkWith) && !String.IsNullOrEmpty(Title) && Collapsible;

                case "ShowBorders":
                case "SectionClass":
                    return ((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.WorkWith;
                case "ResponsiveSizes":
                    return ((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.WorkWith;
                case "Align":
                    return ((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.Grid3;

                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a FreeStyleSectionNode, the SDT properties stay hidden until
                    // BasedOnSDT is set, presumably by a command rather than by the user. Under
                    // any other parent, they are always shown.
                    return this.Parent is FreeStyleSectionNode ? (BasedOnSDT != null) : true;
                case "IconImage":
                    return (((WebFormNode)(this.FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.WorkWith) && !String.IsNullOrEmpty(Title);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Any property without a resolver
        /// case throws, and the message includes the property name and the node path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Align":
                    if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;

                case "DescriptionsLayout":
                    // With a layout slot, the default comes from the matching layout slot
                    // definition. Otherwise it comes from the designer settings of the form part.
                    if (!String.IsNullOrEmpty(LayoutSlotName))
                        value = GetDescriptionsLayoutFromLayoutObject();
                    else
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    break;

                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(
                            String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented
                            , propertyName
                            , Path));
            }
            return (value != null) ? true : false;
        }

        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Finds the nearest LayoutContentNode ancestor and takes the first attributes slot
            // whose InternalName equals LayoutSlotName. For example, with LayoutSlotName "Main"
            // and no slot named "Main", the result is "Top".
            LayoutDefinitionAttributesNode node = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            if (node == null)
                return "Top";
            else
                return node.DefaultDescriptionsLayout;
        }

        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Provides a dictionary of rows/cells/cell values to describe the WebForm html contents of this classe
        /// Multiple lines would use a line break or the html tag &lt;BR&gt; for Grid3. For more complex 
        /// responsive web forms, tags like code for a DIV could be used.
        /// </summary>
        public string[][] GetRowsCells()
        {
            // The rows and cells are produced entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            // Builds a single-column table. An optional title row comes first, followed by one row
            // whose cell holds the section's attributes. For example, with Align Right and Title
            // empty, the output is the opening table with align="right", then "<TR><TD>", the
            // attributes, "</TD></TR>" and the closing table.
            StringBuilder sb__ = new StringBuilder();

            var dictionary = new Dictionary<string, object>();
            if (Align == AlignEnum.Center)
                dictionary.Add("align", "center");
            else if (Align == AlignEnum.Right)
                dictionary.Add("align", "right");
            sb__.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty,null,null, dictionary));

            // The title row is emitted only for a non-empty Title, using the TitleTextblock
            // control name and the TextBlock_Subtitle class.
            if (!String.IsNullOrEmpty(Title))
                sb__.Append(String.Format("<TR><TD>{0}</TD></TR>", Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title)));
            sb__.Append("<TR><TD>");
            // The builder is passed by reference, so WebFormHelper appends the attribute markup
            // into this same string between the cell tags.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb__, webFormPart);
            sb__.Append("</TD></TR>");
            sb__.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb__.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The card start and end markup wrap the container table built by
            // GetAttributesComponentContentWebForm, in that order.
            StringBuilder sb__ = new StringBuilder();
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb__, this);
            GetAttributesComponentContentWebForm(webFormPart, sb__);
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb__);
            return sb__.ToString();
        }
        
        //Generates the attributes container table
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string sectionId = GetControlNameFromId("AttributesContainerTable");

            //Add table to NonDeletableTables
            ((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(sectionId);

            // The table class is the base container class, plus a space and SectionClass when
            // SectionClass is non-empty. For example, a SectionClass of "Wide" yields the base
            // class followed by " Wide".
            var tableClass = String.IsNullOrEmpty(SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + SectionClass.ToString();
            WebFormHelper.GenerateResponsiveAttributesInFormSection(sectionId, tableClass, ResponsiveSizes, this, ref sb, webFormPart);
        }
        
       /// <summary>
        /// Generates the container table with the attributes and places it in the
        /// attributes table slots of the layout.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            // Builds a responsive table with one row and one cell that wraps the container
            // content. Because the markup is parsed with LoadXml, it must be well-formed XML, and
            // LoadXml throws an XmlException otherwise.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
            sb.Append(WebLayout.BeginTableRow());

            sb.Append(WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(WebLayout.EndTableCell());

            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            string htmlRepresentation;
            
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.LoadXml(sb.ToString());
            // Only the inner XML of the outer table is kept. The slot element found in the layout
            // takes the place of that table and receives the container control name.
            htmlRepresentation = xdoc.DocumentElement.InnerXml;

            // The slot is the first layout child whose InternalName equals LayoutSlotName, and the
            // cast requires it to be a LayoutDefinitionAttributesNode. Every element matched by
            // its XPath gets the same markup.
            LayoutDefinitionAttributesNode node = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            var nodeList = xml.SelectNodes(node.AttributesTableXpathSearchExpression);
            foreach (System.Xml.XmlNode item in nodeList)
            {
                WebLayoutHelper.SetProperty(item, "controlName", GetControlNameFromId("ResponsiveTable_ContainerNode"));
                item.InnerXml = htmlRepresentation;
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string htmlRepresentation ;
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // Works like ApplyTransformation, but uses the classic GetWebForm table, the slot's
            // HTML XPath expression and an "id" attribute instead of "controlName".
            xdoc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            htmlRepresentation = xdoc.DocumentElement.InnerXml;
            LayoutDefinitionAttributesNode node = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            var nodeList = htmlForm.SelectNodes(node.AttributesTableHTMLXpathSearchExpression);
            foreach (System.Xml.XmlNode item in nodeList)
            {
                WebLayoutHelper.SetProperty(item, "id", GetControlNameFromId("ResponsiveTable_ContainerNode"));
                item.InnerXml = htmlRepresentation;
            }
        }
        
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Maps the slot's "Action" control name to this node's container control. The indexer
            // overwrites any entry already stored under that key.
            LayoutDefinitionAttributesNode node= (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[node.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Generates SDT variables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // Yields at most one variable, and none when BasedOnSDT is null. The variable's custom
            // type is built from the referenced SDT with eDBType.NULL and registered under the
            // "SDTVariable" id.
            if (BasedOnSDT != null)
            {
                Variable var = new Variable(varsPart);
                SDT sdt = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NULL));
                yield return new FormVariable(var, "SDTVariable");
            }
        }

        //Identifies the most derived Parent SDT object
        internal string GetLevelSDT()
        {
            // A section with its own SDT and no level resolves to its own variable. Otherwise the
            // SDT comes from the enclosing node found by GetParentSDTNode: a grid gives its main
            // SDT, and an enclosing AttributesNode is asked recursively. A chain of nested
            // sections therefore ends at the first SDT-rooted section or grid. Any other result
            // throws.
            if (BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            BaseDesignerNode p = CommonHelpers.GetParentSDTNode(this);

            if (p is BaseGridNode)
                return (p as BaseGridNode).GetMainSDT();

            if (p is AttributesNode)
                return (p as AttributesNode).GetLevelSDT();

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }

        [BaseDesignerNodeMethodImplementerAttribute("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Returns null, meaning no stub, unless the section has its own SDT and no level. For
            // a variable named X, the stub is the single line "// Load content in SDT X".
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // The UserSDTLoad method takes no parameters, and user-written parameters are not
            // kept.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            // The initialization code is written entirely by the card component helper, which
            // receives this node and its form part.
            Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        //Retrieves the variable name for the sdt
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        public override int GetHelpPageId()
        {
            // A section inside a grid returns one fixed help page id, and every other section
            // returns the other.
            if (this.Parent is BaseGridNode)
                return 20003;

            return 19925;
        }

        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Adds one child per candidate in list order, and an empty list adds nothing. With
            // BasedOnSDT set, each candidate becomes an SDTVariableNode whose Field is the
            // candidate name. Otherwise useAttributes chooses between an AttributeNode that
            // references the candidate's base object key and a VariableNode based on it. In every
            // case, Visible is copied from VisibleDefault.
            foreach (AbstractAttribute at in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode newNode = new AttributeNode(this, this.FormDesignerPart);
                        newNode.Attribute = new KBObjectReference(at.BasedOn.ObjKey);
                        newNode.Visible = at.VisibleDefault;
                        this.AddNewChild(newNode);
                    }
                    else
                    {
                        VariableNode newNode = new VariableNode(this, this.FormDesignerPart);
                        newNode.BasedOn = at.BasedOn;
                        newNode.Visible = at.VisibleDefault;
                        this.AddNewChild(newNode);
                    }
                }
                else
                {
                    var sdtvarNode = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtvarNode.Field = at.Name;
                    sdtvarNode.Visible = at.VisibleDefault;
                    this.AddNewChild(sdtvarNode);
                }
            }
        }

    }
}
