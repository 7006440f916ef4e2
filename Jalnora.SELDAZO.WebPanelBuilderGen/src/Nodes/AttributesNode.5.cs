/*
 * Defines a designer node for a form section that holds attribute, variable, grid and other child
 * nodes, stores its settings in a named property bag, and turns itself into form markup, layout
 * XML, variables and method code. The designer asks IsVisibleProperty and GetDefaultValue for
 * property visibility and defaults, and most answers depend on the root WebFormNode's generator
 * setting. Markup is built two ways: GetWebForm builds a plain table, while GetAbstractWebForm
 * validates the component user control and wraps responsive content that it shares with
 * ApplyTransformation. When BasedOnSDT is set, the node also declares an SDT variable, accepts SDT
 * children and emits a load stub. GetLevelSDT otherwise walks up the ancestors to find the SDT
 * variable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Artech.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons),
                InternalNameVisible = true,
                InternalNameDescription = "Name",
                CaptionProperties = "InternalName")]

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Page, "{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Page, "{InternalName}_SDT", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Page, "TextBlock_Attributes_{InternalName}", true)]

    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Page, "AttributesContainerTable_{InternalName}", true)]

    [MethodDef("UserSDTLoad", MethodType_Enum.Partial, MethodVisibilityType_Enum.Protected, "'U_LoadSDT({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode
                                        , IDescriptionsLayout
                                        , IWebFormGenerator
                                        , IAbstractWebFormGenerator
                                        , INodeGetDefaultValue
                                        , IVariablesGenerator
                                        , IMethodsGenerator
                                        , INodeIsVisibleProperty
                                        , IGetRowsCells
                                        , IGetCommands
                                        , IDynamicLayoutContentNode
                                        , ICardComponent
    {
        // Child types the designer accepts under this section. The sequence is rebuilt on every
        // enumeration, so adding or removing an SDT binding changes the result immediately.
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

            // SDT field children need an SDT to bind to. That can be this node's own BasedOnSDT,
            // which also allows nested AttributesNode sections, or the GridSDT of a
            // FreeStyleGridNode that is this node's grandparent. With neither, no SDT-related type
            // is offered.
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

        // Under a grid or multiple-selection parent the section is always captioned "Summary",
        // whatever its name. Otherwise the internal name is used, and the base caption when that
        // name is null or empty.
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    return "Summary";
                else if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        // Returns a new command instance for each entry. Unlike GetSupportChildsTypes, the list
        // does not depend on node state.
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

        // Read and written through the shared property definition on the Attributes bag rather
        // than GetPropertyValue. GetAbstractWebForm validates it and uses its fully qualified name
        // in the generated markup.
        public KBObjectReference ComponentUserControl
        {
            get { return AttributesComponentUserControlProperty.Instance.GetValue(this.Attributes); }
            set { AttributesComponentUserControlProperty.Instance.SetValue(this.Attributes, value); }
        }

        #region Descriptions node specific

        // An empty title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty, and
        // GetWebForm then emits no title row.
        [NodePropertyDefinition, DefaultValue("")]
        public string Title
        {
            get
            {
                return this.GetPropertyValue<string>("Title");
            }
            set
            {
                this.SetPropertyValue("Title", value);
            }
        }

        [NodePropertyDefinition, Description("Icon"), BaseDesignerNodeVisibleResolver("Title"), KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference IconImage
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("IconImage");
            }
            set
            {
                this.SetPropertyValue("IconImage", value);
            }
        }

        [NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get
            {
                return this.GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                this.SetPropertyValue("Collapsible", value);
            }
        }

        // Depends on both Title and Collapsible; IsVisibleProperty checks them in that order.
        [NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            get
            {
                return this.GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                this.SetPropertyValue("StartCollapsed", value);
            }
        }

        [NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("")]
        public bool ShowBorders
        {
            get
            {
                return this.GetPropertyValue<bool>("ShowBorders");
            }
            set
            {
                this.SetPropertyValue("ShowBorders", value);
            }
        }

        #endregion

        #region ICardComponent Members

        // A non-empty value means the node fills a slot of a layout object. It is the key used to
        // find the matching layout definition node, and it switches the DescriptionsLayout default
        // from designer settings to that layout node.
        [NodePropertyDefinition, ReadOnly(true), DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return this.GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }
        #endregion

        #region IDescriptionsLayout Members
        // Limited to Left or Top. There is no fixed default here; GetDefaultValue computes it.
        [NodePropertyDefinition(Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get
            {
                return this.GetPropertyValue<string>("DescriptionsLayout");
            }
            set
            {
                this.SetPropertyValue("DescriptionsLayout", value);
            }
        }
        #endregion

        #region Align

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get
            {
                return this.GetPropertyValue<AlignEnum>("Align");
            }
            set
            {
                this.SetPropertyValue("Align", value);
            }
        }

        #endregion

        #region SectionClass
        // The getter goes through GetClassType rather than GetPropertyValue. Its string form is
        // appended to the container class name when the responsive content is built.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Appearance")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }
        #endregion
        
        #region BasedOn
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("SDT"), KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDT", value);
            }
        }

        // Resolved against the designer part's model. It is null when no SDT is referenced, and
        // the as cast also gives null if the referenced object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get { return BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; }
        }

        // A non-empty level means the section binds to a sub-level. GenerateLoadSDTHelperCode then
        // emits nothing, and GetLevelSDT searches the ancestors instead of using this node's own
        // variable.
        [NodePropertyDefinition, Category("SDT"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get
            {
                return this.GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDTLevel", value);
            }
        }
        #endregion

        #region Responsive properties
        // The default is recomputed by WebFormHelper when nodes are added or removed.
        // IsVisibleProperty shows it only with the GX generator.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #endregion

        #region IPropertyGridHandler

        // Unlisted properties are visible. BasedOnSDT and BasedOnSDTLevel break out to the final
        // true unless the parent is a FreeStyleSectionNode; there they show only once an SDT is
        // already set.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    if (this.Parent is FreeStyleSectionNode) 
                        return BasedOnSDT != null;
                    break;
                case "Align":
                    // Align shows only with the Static generator, the opposite of the border,
                    // class and responsive properties below. The direct cast throws
                    // InvalidCastException if the root element is not a WebFormNode.
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Static;
                case "ShowBorders":
                case "SectionClass":
                case "ResponsiveSizes":
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GX;
                case "IconImage":
                case "Collapsible":
                    // Needs both the GX generator and a non-empty title; the generator is checked
                    // first.
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.GX)
                        return false;
                    return !string.IsNullOrEmpty(this.Title);
                // Example: with the GX generator, Title "Details" and Collapsible false, the
                // property is hidden; setting Collapsible to true shows it.
                case "StartCollapsed":
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.GX)
                        return false;
                    if (string.IsNullOrEmpty(this.Title))
                        return false;
                    return this.Collapsible;
                default:
                    break;
            }

            return true;
        }
        #endregion

        #region IDefaultValueResolver

        // Returns true only when a non-null default was produced. A property name with no case
        // throws WebPanelDesignerException instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    // Outside a layout slot, the default comes from the designer-wide
                    // WebPanelDesignerSettings; inside a slot, from the layout definition.
                    if (String.IsNullOrEmpty(LayoutSlotName))
                    {
                        WebPanelDesignerSettings pelretecSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = pelretecSettings.DescriptionsLayout;
                    }
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "Align":
                    // Example: a summary section whose parent is a GridNode or
                    // MultipleSelectionNode defaults to Right; any other parent gives Left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // If the responsive-sizes helper returns null, value stays null and the method reports
            // that no default exists.
            return null != value;
        }

        // Searches the UI elements of the nearest LayoutContentNode ancestor for an attributes
        // node whose InternalName equals LayoutSlotName. When no node matches, the layout falls
        // back to "Top".
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode attributesNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (attributesNode != null)
                return attributesNode.DefaultDescriptionsLayout;
            return "Top";
        }

        #endregion

        #region IWebFormGenerator Members
        // Delegates the row and cell breakdown of this section to WebFormHelper.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        // Builds a table with an optional title row followed by one row of attribute content.
        // ApplyTransformationToHtmlForm parses this output with LoadXml, so it must stay
        // well-formed XML.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // (#44663) For backward compatibility. Generate a table in old WebPanels.
            Dictionary<string, object> tableProperties = new Dictionary<string, object>();
            // Left adds no entry, so the table gets no align attribute; Right and Center add
            // "right" and "center".
            if (Align == AlignEnum.Right)
                tableProperties.Add("align", "right");
            else if (Align == AlignEnum.Center)
                tableProperties.Add("align", "center");

            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));
                if (!String.IsNullOrEmpty(this.Title))
                {
                    sb.Append("<TR><TD>");
                    // The text block is named from the TitleTextblock control declared by the
                    // ControlDef attribute on the class.
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
                    sb.Append("</TD></TR>");
                }

                sb.Append("<TR><TD>");
                // The builder is passed by ref so the helper appends the child content between
                // this row's opening and closing cell tags.
                WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
            return sb.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // With the GX generator, the component user control must validate before any markup is
            // built; a failure copies the errors to output and stops generation by throwing. Other
            // generators skip this check.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX)
            {
                OutputMessages messages = new OutputMessages();
                if (!GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, messages, new FormDesignerPosition(this)))
                {
                    // Only OutputError entries are copied; other message types collected during
                    // validation are not.
                    foreach (OutputError error in messages.OfType<OutputError>())
                        CommonServices.Output.Add(error);
                    throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
                }
            }

            StringBuilder sb = new StringBuilder();
            // The start and end helpers bracket the content, so the content must be appended
            // between these two calls.
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);

            GetAttributesComponentContentWebForm(webFormPart, sb);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        // Shared by GetAbstractWebForm and ApplyTransformation, so both produce the same container
        // table, class and responsive layout.
        private void GetAttributesComponentContentWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, StringBuilder sb)
        {
            string attributeComponentContainerTableName;

            // The container table is registered in the root WebFormNode's NonDeletableTables every
            // time the content is generated.
            attributeComponentContainerTableName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributeComponentContainerTableName);
            // The base class is always kept; a custom section class is appended after a space,
            // e.g. SectionClass "Highlight" gives "LanviRaTable_TabularContentContainer
            // Highlight".
            string sectionClass = string.IsNullOrEmpty(this.SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();
            // Table name, combined class and responsive sizes all go to the helper, which appends
            // the children's responsive markup to the same builder.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributeComponentContainerTableName,
                                                            sectionClass,
                                                            this.ResponsiveSizes,
                                                            this,
                                                            ref sb,
                                                            webFormPart
                                                            );
        }
        #endregion

        /// <summary>
        /// Gets the nodes TABLE name inside the formDesigner
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            // The same name is written as controlName in layout XML, as id in HTML form XML and as
            // the target in the control name map, which keeps the three in step.
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #region ICardComponent Members

        bool ICardComponent.ContainsEditableForm
        {
            get
            {
                // The relative path matches Variable elements at any depth below this node. One
                // non-read-only variable makes the card editable; attribute nodes never count.
                return this.SelectElements<VariableNode>(@".//Variable").Any(v => !v.Readonly);
            }
        }

        #endregion

        #region IApplyTransformation
        // Wraps the shared content in a one-row, one-cell responsive table, parses it, and places
        // the inner XML into every node that the slot's XPath expression matches, also setting
        // each node's controlName.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
                sb.Append(WebLayout.BeginTableRow());
                    sb.Append(WebLayout.BeginTableCell());
                        // No part is passed in here, so the WebFormPart is taken from the designer
                        // part's KB object.
                        GetAttributesComponentContentWebForm(((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>(), sb);
                    sb.Append(WebLayout.EndTableCell());
                sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            string transformation;
            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException if the built markup is not well-formed. Taking InnerXml
            // drops the outer table element, so each matched node becomes the container itself.
            doc.LoadXml(sb.ToString());
            transformation = doc.DocumentElement.InnerXml;

            // The slot is found by LayoutSlotName; the as cast gives null when the matching child
            // is not an attributes node.
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

            var nodes = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
            // Every matched node gets the same content; if the expression matches nothing, the
            // layout XML is left unchanged.
            foreach (XmlNode node in nodes)
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = transformation;
            }

        }


        // The HTML counterpart of ApplyTransformation. It uses the table from GetWebForm, the
        // slot's HTML XPath expression, and sets id instead of controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Placing this node inside the htmlForm XmlNode
            string transformation;
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.GetWebForm(((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
            transformation = doc.DocumentElement.InnerXml;

            var nodes = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode node in nodes)
            {
                WebLayoutHelper.SetProperty(node, "id", this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = transformation;
            }
        }
        #endregion

        #region IControlLayoutProvider Members

        // Maps the slot's Action control name to this node's container table name. The indexer
        // overwrites an existing entry for that key rather than throwing.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariablesGenerator Members
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The SDT variable is declared as a single item of the SDT and only when BasedOnSDT is
            // set; with no SDT no variable is yielded.
            if (BasedOnSDT != null)
            {
                Variable v = new Variable(varPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The variable's custom type is set to the referenced SDT as a GX_SDT type. It is
                // yielded under the SDTVariable id, which BasedOnSDTVariableName uses to resolve
                // its name.
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(v, "SDTVariable");
            }
        }
        #endregion

        #region UserSDTLoad Method
        /// <summary>
        /// Generates the code needed to load the information in the base-on SDT variable.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Only a top-level SDT binding gets the load stub. Example: BasedOnSDT set with level
            // "Items" returns null, and so does an unset BasedOnSDT.
            if (BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            // The result is a single comment line naming the SDT variable, filled into the
            // UserSDTLoad method declared on the class.
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        // This method never supplies parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// If this metod returns true, this means that only user-code can override the parameters, so the code in @@BlockCode@@1 must be ignored.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            // Initialization code comes entirely from the card component helper, which receives
            // this node and its designer part.
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }
        #endregion

        #region Methods for Layouts
        // Gives the SDT expression that children bind to: this node's own variable when it binds
        // at top level. Otherwise it uses the nearest SDT ancestor. For a nested AttributesNode
        // the call recurses upward until a top-level section or a grid answers, and any other case
        // throws.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();

            BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
            if (node is BaseGridNode)
                return (node as BaseGridNode).GetMainSDT();
            else if (node is AttributesNode)
                return (node as AttributesNode).GetLevelSDT();
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }
        #endregion

        #region IHelpPageIdProvider Members

        // The help page id depends only on whether the parent is a grid; any other parent gets the
        // second id.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            return 19925;
        }
        #endregion

        #region AI methods
        // Adds one child per candidate, in list order; a null list adds nothing. With an SDT, each
        // candidate becomes an SDTVariableNode bound by name. Without one, useAttributes chooses
        // attribute nodes or variable nodes based on the same definition.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    if (this.BasedOnSDT == null)
                    {
                        if (useAttributes)
                        {
                            AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
                            node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                            // Visibility comes from the candidate's VisibleDefault, as it does for
                            // the other two node kinds.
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
                        SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
                        // The field is matched by the candidate's Name, not by an object key as
                        // attribute nodes are.
                        node.Field = att.Name;
                        node.Visible = att.VisibleDefault;
                        this.AddNewChild(node);
                    }
                }
            }
        }
        #endregion
    }
}
