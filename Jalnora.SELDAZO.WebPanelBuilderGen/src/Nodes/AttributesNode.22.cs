/*
 * AttributesNode is the designer node for an attributes section of a web panel. It declares which
 * child nodes the section may hold, and that list widens when the section or its enclosing
 * free-style grid is bound to an SDT. Its property bag (title, collapsing, borders, alignment, SDT
 * binding, layout slot) is shown or hidden by IsVisibleProperty and filled in by GetDefaultValue,
 * and both depend on the root WebFormNode's generator or on the parent node. Markup comes either
 * as a plain table (GetWebForm) or as a card-wrapped responsive block (GetAbstractWebForm). The
 * ApplyTransformation methods inject that markup into the layout-definition XML nodes matched by
 * the slot named in LayoutSlotName. When bound to an SDT, the node also contributes an SDT
 * variable, a load stub and SDT-field children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Anchors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Scanners;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here (AttributesContainerTable, ResponsiveTable_ContainerNode, SDTVariable,
    /// TitleTextblock, UserSDTLoad) are the keys later passed to GetControlNameFromId,
    /// GetVariableNameFromId and BaseDesignerNodeMethodImplementer, so renaming one means renaming
    /// every use of it below.
    /// </summary>
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true)]
    [ControlDefAttribute("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.WhenNotEmpty, "AttributesContainerTable_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.CodeOnly, "{InternalName}_SDT", true)]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.WhenNotEmpty, "TextBlock_Attributes_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Load, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    
    public class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator , INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// The fixed list is yielded first, and the SDT-related types are appended only under the
        /// conditions below, so what can be dropped into the section changes as soon as BasedOnSDT
        /// or the grid's GridSDT changes.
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

            // A section bound to an SDT may hold SDT fields and nested attributes sections;
            // nesting AttributesNode is only offered here, which is what lets GetLevelSDT walk up
            // through parent attributes sections.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
		}

        /// <summary>
        /// Inside a grid or a multiple selection the caption is "Summary" whatever the name is;
        /// elsewhere the InternalName is used, falling back to the base caption when the name is
        /// empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }

                return string.IsNullOrEmpty(this.InternalName) ? (string)base.InternalCaption : (string)this.InternalName;
            }
        }

        /// <summary>
        /// Each enumeration creates new command instances, so callers get no shared command state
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
        /// A non-empty Title drives the visibility of IconImage, Collapsible and StartCollapsed in
        /// IsVisibleProperty, and it adds the title row in GetWebForm.
        /// </summary>
        [DefaultValue(""), NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title");  }
            set { this.SetPropertyValue("Title", value);  }
        }

        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }

        [DefaultValue(false), NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { this.SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// The resolver names both Title and Collapsible because IsVisibleProperty shows this only
        /// when the title is set and Collapsible is true.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false), NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { this.SetPropertyValue("StartCollapsed", value); }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(true), NodePropertyDefinition]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { this.SetPropertyValue("ShowBorders", value); }
        }

        /// <summary>
        /// A non-empty slot name ties this section to the layout-definition attributes node with
        /// the same InternalName; GetDefaultValue and the ApplyTransformation methods look that
        /// node up by this value.
        /// </summary>
        [DefaultValue(""), ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue: the designer settings when no slot is set,
        /// otherwise the slot's own default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition(Values="{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { this.SetPropertyValue("DescriptionsLayout", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { this.SetPropertyValue("Align", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                SetPropertyValue("BasedOnSDT", value);
            }
        }

        /// <summary>
        /// Resolves the referenced SDT against the designer's model; yields null when nothing is
        /// referenced or when the resolved object is not an SDT.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get
            {
                return this.BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        [NodePropertyDefinition]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Expects the root element to be a WebFormNode, since most cases read its WebFormGenerator
        /// through that cast. With the GX generator, a Title of "Data" and Collapsible false,
        /// Collapsible and IconImage are shown but StartCollapsed is hidden.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SectionClass":
                case "ShowBorders":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Theme;
                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX)
                    {
                        return false;
                    }
                    if (string.IsNullOrEmpty(this.Title))
                    {
                        return false;
                    }
                    return this.Collapsible;
                case "Collapsible":
                case "IconImage":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX)
                    {
                        return false;
                    }
                    return !string.IsNullOrEmpty(this.Title);
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Inside a free-style section the SDT properties appear only once an SDT has
                    // been set, so they cannot be newly bound there.
                    if (this.Parent is FreeStyleSectionNode)
                    {
                        return this.BasedOnSDT != null;
                    }
                    return true;
                default:
                    break;
            }

            // Properties not listed, such as Title, are always visible.
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced; asking for any property without a
        /// resolver here throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Align":
                    // Sections summarizing grid or multiple-selection rows default to right
                    // alignment; all others default to left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else
                    {
                        value = AlignEnum.Left;
                    }
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    // With no layout slot the designer-wide setting applies; with a slot, the
                    // layout definition's own default wins.
                    if (string.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        value = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        /// <summary>
        /// Searches the layout definition of the enclosing LayoutContentNode for the attributes
        /// slot whose InternalName equals LayoutSlotName, and falls back to "Top" when no slot
        /// matches.
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            var ls = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (ls == null)
            {
                return "Top";
            }
            return ls.DefaultDescriptionsLayout;
        }

        public string[][] GetRowsCells()
        {
            return (string[][])WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds a nested HTML table: Center and Right map to an align attribute, Left adds none.
        /// With Align Right and Title "Data", the result is a right-aligned table with a
        /// title-textblock row followed by the attributes row; an empty Title leaves only the
        /// attributes row.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            Dictionary<string, object> ctlCustomProp;
            string tblTitle;

            sb = new StringBuilder();
            ctlCustomProp = new Dictionary<string, object>();
            if (this.Align == AlignEnum.Center)
            {
                ctlCustomProp.Add("align", "center");
            }
            else if (this.Align == AlignEnum.Right)
            {
                ctlCustomProp.Add("align", "right");
            }
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, ctlCustomProp));

            if (!string.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                tblTitle = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
                sb.Append(tblTitle);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// The card start and end come from the shared card helper, and only the content between
        /// them is specific to this node.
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
        /// Registers the container table's control name in the root's NonDeletableTables before
        /// generating the content.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string sectionControlID;
            sectionControlID = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(sectionControlID);
            // The base container class is always emitted; a SectionClass such as "Highlight" gives
            // "LanviRaTable_TabularContentContainer Highlight".
            string classValue = !string.IsNullOrEmpty(this.SectionClass.ToString()) ?
                            "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString() :
                            "LanviRaTable_TabularContentContainer";
            
            WebFormHelper.GenerateResponsiveAttributesInFormSection(sectionControlID, classValue, this.ResponsiveSizes, this, ref sb, webFormPart);
        }

        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Wraps the responsive content in an outer responsive table so the string can be parsed as
        /// one XML document. Only the inner markup is kept, and the matched layout nodes take the
        /// outer table's role through the controlName set on them. The generated markup must be
        /// well-formed XML or LoadXml throws.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb;
            string strHtml;

            sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

            XmlDocument d = new XmlDocument();
            d.LoadXml(sb.ToString());
            strHtml = d.DocumentElement.InnerXml;

            // Expects a child of layoutNode whose InternalName equals LayoutSlotName; its XPath
            // selects every target node, and each one is overwritten.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = strHtml;
            }
        }

        /// <summary>
        /// The HTML counterpart of ApplyTransformation: it injects the inner markup of GetWebForm's
        /// table and sets "id" instead of "controlName" on each node matched by the slot's HTML
        /// XPath.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string strHtml;
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            XmlDocument d = new XmlDocument();
            d.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            strHtml = d.DocumentElement.InnerXml;

            foreach (XmlNode node in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = strHtml;
            }
        }

        /// <summary>
        /// Maps the slot's "Action" control name to this node's container control name; the indexer
        /// overwrites any earlier mapping for the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }	

        /// <summary>
        /// Yields one variable only when an SDT is bound, and none otherwise. Its custom type is
        /// the referenced SDT, and the "SDTVariable" id links it to the VariableDef declared on the
        /// class.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        /// <summary>
        /// Emits a placeholder comment only for a section bound to an SDT at its root level;
        /// returns null when there is no SDT or when a level is chosen, since level data is loaded
        /// through the parent SDT.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return null;
            }
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        /// <summary>
        /// The load method takes no generated parameters and keeps none typed by the user.
        /// </summary>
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
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Resolves the SDT expression that the section's fields read from. A section bound at root
        /// level uses its own variable; otherwise the nearest SDT-owning ancestor decides. For
        /// example, a nested section with level "Items" inside a root-bound section returns the
        /// outer section's variable. A grid ancestor gives its main SDT, and no suitable ancestor
        /// throws.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }

            BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
            if (node is BaseGridNode)
            {
                return (node as BaseGridNode).GetMainSDT();
            }
            else if (node is AttributesNode)
            {
                return (node as AttributesNode).GetLevelSDT();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

        /// <summary>
        /// Sections inside a grid point to a different help page than stand-alone sections.
        /// </summary>
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            return 19925;
        }

        /// <summary>
        /// Adds one child per candidate, in list order, with Visible taken from the candidate's
        /// VisibleDefault. An SDT-bound section gets SDT fields named after the candidate;
        /// otherwise useAttributes chooses between attribute references and variables based on the
        /// same definition. An empty list adds nothing.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode n = new AttributeNode(this, this.FormDesignerPart);
                        n.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey); 
                        n.Visible = candidateAttribute.VisibleDefault;
                        base.AddNewChild(n);
                        continue;
                    }
                    VariableNode var = new VariableNode(this, base.FormDesignerPart);
                    var.BasedOn = candidateAttribute.BasedOn;
                    var.Visible = candidateAttribute.VisibleDefault;
                    base.AddNewChild(var);
                    continue;
                }
                SDTVariableNode sdtVar = new SDTVariableNode(this, base.FormDesignerPart);
                sdtVar.Field = candidateAttribute.Name;
                sdtVar.Visible = candidateAttribute.VisibleDefault;
                base.AddNewChild(sdtVar);
            }
        }
    }
}
