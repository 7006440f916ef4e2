/*
 * Defines a designer node that groups attributes, variables and other child nodes into one section
 * of a generated web panel, exposes its designer properties, and renders that section as form
 * markup. For classic forms GetWebForm builds a table with an optional title row and a content
 * row. For responsive forms GetAbstractWebForm wraps the output of
 * GetAttributesComponentContentWebForm in card start and end markup. When the node fills a layout
 * slot, the two ApplyTransformation methods render the content, parse it as XML and replace the
 * inner XML of each element matched by the slot's XPath. Setting BasedOnSDT makes the node add an
 * SDT variable and a load stub, and accept SDT field children whose variable GetLevelSDT resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Helpers;
using Artech.Common.Framework.Resources;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Insite;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef(Name = "ResponsiveTable_ContainerNode", ControlType = ControlType_Enum.Table, Visibility = ControlVisibilityType_Enum.Hidden, ControlName = "{InternalName}", ControlId = true)]
    [ControlDef(Name = "TitleTextblock", ControlType = ControlType_Enum.TextBlockControl, Visibility = ControlVisibilityType_Enum.Hidden, ControlName = "TextBlock_Attributes_{InternalName}", ControlId = true)]
    [ControlDef(Name = "AttributesContainerTable", ControlType = ControlType_Enum.Table, Visibility = ControlVisibilityType_Enum.Hidden, ControlName = "AttributesContainerTable_{InternalName}", ControlId = true)]
    [VariableDef(Name = "SDTVariable", Visibility = VariableVisibilityType_Enum.Hidden, VariableId = "{InternalName}_SDT", IsBasedOnSDTVariable = true)]
    [MethodDef(Name = "UserSDTLoad", MethodType = MethodType_Enum.AfterTrn, Visibility = MethodVisibilityType_Enum.Private, Description = "'U_LoadSDT({InternalName})'", PostCall = true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode , ICardComponent
    {
        /// <summary>
        /// Builds the list of child node types the designer accepts, recomputed on each
        /// enumeration, so changing BasedOnSDT or moving the node changes what may be added. The
        /// fixed types come first. SDTVariableNode and nested AttributesNode are added only when
        /// this node is based on an SDT. Otherwise SDTVariableNode alone is added when the node
        /// sits two levels below a FreeStyleGridNode that has a GridSDT.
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
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null)
            {
                // The parent is cast to BaseDesignerNode to reach its own parent. A null
                // grandparent fails the type test, so nothing extra is yielded.
                object grandParent = ((BaseDesignerNode)this.Parent).Parent;
                if (grandParent is FreeStyleGridNode && (grandParent as FreeStyleGridNode).GridSDT != null)
                {
                    yield return typeof(SDTVariableNode);
                }
            }
        }

        /// <summary>
        /// Under a grid or a multiple-selection node the caption is always "Summary". Elsewhere it
        /// is the internal name, or the base caption when the name is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!(this.Parent is MultipleSelectionNode))
                {
                    if (this.Parent is BaseGridNode)
                    {
                        return "Summary";
                    }

                    return (string.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName;
                }

                return "Summary";
            }
        }

        /// <summary>
        /// Yields new command instances on each enumeration, in the fixed order below. These cover
        /// adding grids, attribute sets, an SDT or a multiple selection from transactions, data
        /// providers or SDTs.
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
        /// An empty title is the default. It hides IconImage, Collapsible and StartCollapsed in
        /// IsVisibleProperty and drops the title row from GetWebForm.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Title")]
        [KBObjectReferenceSettings(typeof(Image))]
        [Description("Icon")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// The resolver key names both Title and Collapsible. IsVisibleProperty matches this by
        /// showing the property only for responsive forms with a non-empty title and Collapsible
        /// set.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(true)]
        public bool ShowBorders
        {
            get { return GetPropertyValue<bool>("ShowBorders"); }
            set { SetPropertyValue("ShowBorders", value); }
        }

        /// <summary>
        /// Read-only in the property grid. When non-empty, the DescriptionsLayout default is taken
        /// from the matching layout slot, and the transformation methods find their slot by this
        /// name.
        /// </summary>
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Accepts Left or Top. Its default is resolved again through GetDefaultValue when the
        /// parent changes.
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
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            // The getter reads through GetClassType instead of GetPropertyValue, while the setter
            // stores the value directly.
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        [NodePropertyDefinition()]        
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the SDT reference against the designer model. It is null when no reference is
        /// set or when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference reference = BasedOnSDT;
                return (reference == null) ? null : reference.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        [NodePropertyDefinition()]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Decides which properties the grid shows. Most cases compare the generator of the root
        /// WebFormNode, so the root element is expected to be a WebFormNode. Responsive-only
        /// properties are hidden on classic forms, and Align is hidden on responsive ones.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IconImage":
                case "Collapsible":
                    {
                        // Icon and collapsing only make sense with a visible title, so both need a
                        // non-empty Title.
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive &&
                                !string.IsNullOrEmpty(Title);
                    }
                case "StartCollapsed":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive &&
                                !string.IsNullOrEmpty(Title) && Collapsible;
                    }
                case "ResponsiveSizes":
                case "ShowBorders":
                case "SectionClass":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                    }
                case "Align":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
                    }
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    {
                        // Inside a FreeStyleSectionNode the SDT properties appear only once an SDT
                        // is already set. Everywhere else they are always shown.
                        return (this.Parent is FreeStyleSectionNode) ? BasedOnSDT != null : true;
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a non-null default was computed. Only properties that carry a
        /// default resolver are expected here, and any other name throws with the property name and
        /// node path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                case "Align":
                    {
                        // For example, a section placed under a grid or a multiple-selection node
                        // defaults to Right, while one placed directly in a form defaults to Left.
                        if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                            value = AlignEnum.Right;
                        else
                            value = AlignEnum.Left;
                        break;
                    }
                case "DescriptionsLayout":
                    {
                        // A node outside a layout slot takes the designer-wide DescriptionsLayout
                        // setting. A slotted node takes the default of its slot instead.
                        if (string.IsNullOrEmpty(this.LayoutSlotName))
                        {
                            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                            value = settings.DescriptionsLayout;
                        }
                        else
                        {
                            value = GetDescriptionsLayoutFromLayoutObject();
                        }
                        break;
                    }
                default:
                    {
                        throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                    }
            }
            return value != null;
        }

        /// <summary>
        /// Finds the attributes slot of the enclosing LayoutContentNode whose InternalName equals
        /// LayoutSlotName, and returns that slot's default layout. When no slot matches, it falls
        /// back to "Top".
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutAttribute = (this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault<LayoutDefinitionAttributesNode>(atts => atts.InternalName == this.LayoutSlotName));
            if (layoutAttribute != null)
                return layoutAttribute.DefaultDescriptionsLayout;
            else
                return "Top";
        }

        #endregion

        #region IGetRowsCells Members

        /// <summary>
        /// Delegates the row and cell arrangement entirely to WebFormHelper.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Classic rendering. An outer table gets an align property only for Center or Right,
        /// because Left adds no property. An optional title text block with the TextBlock_Subtitle
        /// class goes in its own row, and the attribute content goes in a single row and cell. The
        /// begin and end calls must stay paired so the table is closed.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties = new Dictionary<string, object>();

            if (this.Align == AlignEnum.Center)
                properties.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                properties.Add("align", "right");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, default(int?), default(int?), properties));

            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            return sb.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator

        /// <summary>
        /// Responsive rendering. The order is card start, content, then card end, so the content is
        /// nested inside the card markup.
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
        /// Shared by GetAbstractWebForm and ApplyTransformation, so both produce the same container
        /// table for this node.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The container table name is added to the root form's NonDeletableTables on every
            // call.
            string tableName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);   

            string tableClass;
            // SectionClass is appended after the base class with a space, for example
            // "LanviRaTable_TabularContentContainer MyClass"; an empty class leaves only the base
            // class.
            if (!string.IsNullOrEmpty(this.SectionClass.ToString()))
                tableClass = "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();
            else
                tableClass = "LanviRaTable_TabularContentContainer";

            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, tableClass, this.ResponsiveSizes, this, ref sb, webFormPart);
        }

        #endregion IAbstractWebFormGenerator

        #region IDynamicLayoutContentNode Members

        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Renders the section inside a one-row, one-cell responsive table named after the
        /// container control. It then parses the result with LoadXml, so the generated markup must
        /// be well-formed XML with a single root. Only the root's inner XML is kept, which drops
        /// the outer table element itself. Each element the slot's XPath selects is renamed to the
        /// container control and has its children replaced.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sb.ToString());
            string webChild = xmlDoc.DocumentElement.InnerXml;

            // Relies on a child of the layout node whose InternalName equals LayoutSlotName, and
            // on that child being a LayoutDefinitionAttributesNode, because the result is cast
            // directly.
            LayoutDefinitionAttributesNode layoutAttribute = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode child in xml.SelectNodes(layoutAttribute.AttributesTableXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                child.InnerXml = webChild;
            }
        }

        /// <summary>
        /// The HTML counterpart of ApplyTransformation. It injects the classic GetWebForm output
        /// instead of the responsive table, targets the slot's HTML XPath, and sets the id
        /// attribute rather than controlName.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            LayoutDefinitionAttributesNode layoutAttribute = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            sb.Append(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sb.ToString());
            // As in ApplyTransformation, the outer table of the generated form is discarded and
            // only its contents replace each matched element's inner XML.
            string webChild = xmlDoc.DocumentElement.InnerXml;
            foreach (XmlNode child in htmlForm.SelectNodes(layoutAttribute.AttributesTableHTMLXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                child.InnerXml = webChild;
            }
        }

        #endregion

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Maps the slot's "Action" control name to this node's container control, so references to
        /// the slot control point to the generated table. The indexer overwrites any earlier entry
        /// for the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode layoutAttribute = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[layoutAttribute.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields exactly one variable when an SDT is set and none otherwise. The id "SDTVariable"
        /// ties it to the hidden SDT variable declared for this node.
        /// </summary>
        public IEnumerable<ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varPart);
                // The variable's custom type is built from the resolved object. The `as` cast
                // gives null if the reference does not resolve to an SDT.
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.UNKNOWN));
                yield return new FormVariable(variable, "SDTVariable");
            }
            else
            {
                yield break;
            }
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Produces the body of the UserSDTLoad method only for a node that owns a top-level SDT,
        /// meaning BasedOnSDT is set and no level is chosen. The result is a one-line comment
        /// naming the SDT variable, and null means no code is generated.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;
            else
                return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        /// <summary>
        /// This method takes no generated parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// The card initialization code is generated by the shared helper for this node and its
        /// designer part.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart as FormDesignerPart);
        }
        

        #region Other methods

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Resolves the SDT expression that fields under this node are read from. A node with an
        /// SDT and no level uses its own variable. Otherwise the search goes to the nearest
        /// SDT-based ancestor: a grid supplies its main SDT, and an AttributesNode recurses. For
        /// example, a nested section with a level set under an outer section whose SDT has no level
        /// resolves to the outer section's variable name.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (parent is BaseGridNode)
            {
                return (parent as BaseGridNode).GetMainSDT();
            }
            else if (parent is AttributesNode)
            {
                return (parent as AttributesNode).GetLevelSDT();
            }
            // Reached when the ancestor is null or is neither a grid nor an AttributesNode. The
            // message includes this node's name and the element named by its SDT and level.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, BasedOnSDTLevel)));
        }

        #endregion

        /// <summary>
        /// A section under a grid and a section elsewhere return different help page ids.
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

        #region Public methods

        /// <summary>
        /// Adds one child per candidate, in list order, and an empty list adds nothing. An
        /// SDT-based node adds SDT field nodes keyed by the candidate's Name. Otherwise
        /// useAttributes chooses between attribute nodes referencing the candidate's object key and
        /// variable nodes copying its BasedOn. Every child copies the candidate's default
        /// visibility.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (var attOrVariableInfo in candidateAttributes)
            {
                // BasedOnSDT is checked for each candidate, so the child type follows the node's
                // current SDT setting at the time each child is added.
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode nodeAttribute = new AttributeNode(this, this.FormDesignerPart);
                        nodeAttribute.Attribute = new KBObjectReference(attOrVariableInfo.BasedOn.ObjKey);
                        nodeAttribute.Visible = attOrVariableInfo.VisibleDefault;
                        this.AddNewChild(nodeAttribute);
                    }
                    else
                    {
                        VariableNode nodeVariable = new VariableNode(this, this.FormDesignerPart);
                        nodeVariable.BasedOn = attOrVariableInfo.BasedOn;
                        nodeVariable.Visible = attOrVariableInfo.VisibleDefault;
                        this.AddNewChild(nodeVariable);
                    }
                }
                else
                {
                    SDTVariableNode nodeSDTVariable = new SDTVariableNode(this, this.FormDesignerPart);
                    nodeSDTVariable.Field = attOrVariableInfo.Name;
                    nodeSDTVariable.Visible = attOrVariableInfo.VisibleDefault;
                    this.AddNewChild(nodeSDTVariable);
                }
            }
        }

        #endregion
    }
}
