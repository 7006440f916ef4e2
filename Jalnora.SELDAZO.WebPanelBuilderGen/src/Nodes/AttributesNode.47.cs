/*
 * Defines a web-panel designer node for a section of attributes, variables and other controls,
 * whose control, method and variable names come from templated attribute declarations. Its
 * properties are kept in the node's property bag. Their visibility and defaults depend on the root
 * form's generator (HTML or Abstract), on the parent node and on whether Title and Collapsible are
 * set. The node emits markup in two forms: an HTML table from GetWebForm, or a responsive card
 * from GetAbstractWebForm. The layout transformation methods parse that markup and insert it into
 * the layout slot named by LayoutSlotName. When BasedOnSDT is set, the section also allows SDT
 * child nodes, declares a typed SDT variable and emits a load stub, and GetLevelSDT works out
 * which SDT expression the section reads from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Core;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Helpers = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The string ids in these declarations ("TitleTextblock", "AttributesContainerTable",
    // "SDTVariable" and so on) are the exact keys passed to GetControlNameFromId,
    // GetEventNameFromId and GetVariableNameFromId below, so renaming one means changing both
    // places. The {InternalName} placeholder stands for the node's internal name:
    // "Icon_{InternalName}" with internal name Customer gives Icon_Customer.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [ControlDef("CollapsibleImage", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.External, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.External, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // This is an iterator, so BasedOnSDT and the grandparent grid are read only when the
        // caller enumerates it, not when it is called. Twenty types are always allowed;
        // SDT-related types are added only under the conditions below.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(VariableNode);
            yield return typeof(AttributeNode);
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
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
            // A section bound to an SDT may hold SDT field nodes and nested attribute sections.
            // GetLevelSDT resolves those nested sections by recursing into this one.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else
            {
                // Without an SDT of its own, the section accepts SDT field nodes only when the
                // node two levels up is a free-style grid that has a GridSDT; otherwise no SDT
                // child type is offered.
                FreeStyleGridNode parentGrid = this.Parent != null ? this.Parent.Parent as FreeStyleGridNode : null;
                if (parentGrid != null && parentGrid.GridSDT != null)
                {
                    yield return typeof(SDTVariableNode);
                }
            }
        }
        // Inside a grid or a multiple-selection node, the section always shows the fixed caption
        // "Summary", whatever its internal name.
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }
                return base.InternalCaption;
            }
        }
        // Yields eight new command instances on each enumeration, so no command state is shared
        // between calls.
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
        // An empty Title matters well beyond display: it hides Collapsible, IconImage and
        // StartCollapsed, suppresses the title row in GetWebForm, and switches which default
        // SectionClass is used.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title 
        {
            get
            {
                return base.GetPropertyValue<string>("Title");

            }
            set
            {
                SetPropertyValue("Title", value);

            }
        }

        // The visibility resolver is keyed to Title, which matches IsVisibleProperty showing the
        // icon only when Title is non-empty under the Abstract generator.
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        public KBObjectReference IconImage
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("IconImage");

            }
            set
            {
                SetPropertyValue("IconImage", value);
            }
        }
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool Collapsible 
        {
            get
            {
                return base.GetPropertyValue<bool>("Collapsible");

            }
            set
            {
                SetPropertyValue("Collapsible", value);

            }
        }

        // Visibility depends on both Title and Collapsible; IsVisibleProperty needs all three
        // conditions (Abstract generator, non-empty Title, Collapsible true).
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool StartCollapsed 
        {
            get
            {
                return base.GetPropertyValue<bool>("StartCollapsed");

            }
            set
            {
                SetPropertyValue("StartCollapsed", value);

            }
        }

        // Read-only in the property grid. A non-empty value names the child of the layout
        // definition that this section fills. The default of DescriptionsLayout and the lookups in
        // the IDescriptionsLayout methods all depend on it.
        [DefaultValue("")]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get
            {
                return base.GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        // Only Left or Top are offered. When no value is stored, GetDefaultValue takes it from the
        // designer settings or from the layout slot.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get
            {
                return base.GetPropertyValue<string>("DescriptionsLayout");
            }
            set
            {
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public AlignEnum Align
        {
            get
            {
                return base.GetPropertyValue<AlignEnum>("Align");

            }
            set
            {
                SetPropertyValue("Align", value);

            }
        }
        
        // The getter goes through GetClassType rather than GetPropertyValue. The default resolver
        // is keyed to Title because GetDefaultValue picks a different settings class depending on
        // whether Title is empty.
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        public ClassType SectionClass
        {
            get
            {
                return (ClassType)GetClassType(this, "SectionClass");

            }
            set
            {
                SetPropertyValue("SectionClass", value);

            }
        }

        // Setting this reference changes the allowed child types, makes GetVariables declare an
        // SDT variable and enables the UserSDTLoad stub.
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("BasedOnSDT");

            }
            set
            {
                SetPropertyValue("BasedOnSDT", value);
            }
        }

        // Resolves the reference against the designer part's model. It yields null when BasedOnSDT
        // is unset or when the resolved object is not an SDT, because of the as cast.
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference basedOnReference = BasedOnSDT;
                return basedOnReference == null ? null : basedOnReference.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }

        // An empty level means the section binds to the whole SDT variable it declares. A
        // non-empty level suppresses the load stub and makes GetLevelSDT look for an enclosing SDT
        // node instead.
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get
            {
                return base.GetPropertyValue<string>("BasedOnSDTLevel");

            }
            set
            {
                SetPropertyValue("BasedOnSDTLevel", value);

            }
        }

        // The default is recomputed when child nodes are added or removed, since it comes from
        // WebFormHelper based on this section.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }

            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        // Any property not listed in the switch is always visible. Example: with the Abstract
        // generator, Title "Customer" and Collapsible false, Collapsible and IconImage are shown
        // but StartCollapsed is hidden, and Align is hidden because it applies only to the HTML
        // generator.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                case "Collapsible":
                case "IconImage":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract
                        && !string.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract
                        && !string.IsNullOrEmpty(this.Title)
                        && Collapsible;
                // Under a free-style section parent, the SDT properties are hidden unless
                // BasedOnSDT already has a value; under any other parent they are always shown.
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    return this.Parent as FreeStyleSectionNode != null
                        ? this.BasedOnSDT != null
                        : true;
            }
            return true;
        }

        // Returns true only when a non-null value was produced, so a null ResponsiveSizes or a
        // null DescriptionsLayout setting reports "no default". Any property without a case here
        // throws instead of returning false, so a new default resolver attribute needs a matching
        // case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "SectionClass":
                    // The two classes come from separate designer settings, chosen by whether the
                    // section has a title.
                    if (!String.IsNullOrEmpty(this.Title))
                    {
                        value = new ClassType(this.FormDesignerPart.Model, 
                            this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, 
                            this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings> ().AttributesSectionWithoutTitleDefaultClass);
                    }
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                // Without a layout slot, the global designer setting applies. With a slot, the
                // layout definition's own default applies, with "Top" as the fallback when the
                // slot is not found.
                case "DescriptionsLayout":
                    if (String.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                // Grid and multiple-selection parents both default to Right and every other parent
                // to Left; Center is never a default.
                case "Align":
                    if (this.Parent is BaseGridNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else if (this.Parent is MultipleSelectionNode)
                    {
                        value = AlignEnum.Right;
                    }
                    else
                    {
                        value = AlignEnum.Left;
                    }
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return value != null;
        }

        // Finds the nearest LayoutContentNode ancestor, takes its layout definition elements, and
        // picks the first attributes slot whose InternalName equals LayoutSlotName. A slot name
        // with no match gives "Top".
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutNode = ((BaseDesignerNode)this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (layoutNode == null)
            {
                return "Top";
            }
            else
            {
                return layoutNode.DefaultDescriptionsLayout;
            }
        }
        // Row and cell layout is computed entirely by WebFormHelper from this node.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #region IWebFormGenerator Members
        // Produces a single outer table: an optional title row, then one row holding the section
        // contents. ApplyTransformationToHtmlForm parses this result with XmlDocument.LoadXml, so
        // it must stay well-formed XML with one root element.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Left, the default outside grids, adds no align attribute; only Center and Right are
            // written out.
            if (this.Align == AlignEnum.Center)
            {
                properties.Add("align", "center");
            }
            else if (this.Align == AlignEnum.Right)
            {
                properties.Add("align", "right");
            }
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, properties));

            // The title row uses the TextBlock_Subtitle class and the templated TitleTextblock
            // control name, for example TextBlock_Attributes_Customer for internal name Customer.
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string titleTextblockComponentName = (string)this.GetControlNameFromId("TitleTextblock");
                string titleControl = WebForm.TextBlock(titleTextblockComponentName, "TextBlock_Subtitle", this.Title);
                sb.Append(titleControl);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            // The builder is passed by reference so the helper appends the child controls directly
            // after the opening row cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndTable());

            return sb.ToString();

        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // The card start and end come from the shared card helper, which wraps the responsive
        // attributes table. ApplyTransformation also calls this method, so the table registration
        // below happens on each generation as well as on direct calls.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            // The container table's name is added to the root form's non-deletable tables before
            // the content is generated.
            string attributesTable = (string)this.GetControlNameFromId("AttributesContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesTable);

            // The responsive table gets the fixed tabular-container class and this node's
            // ResponsiveSizes, and the helper appends the children into the same builder.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTable, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        #endregion

        #region IWebFormGenerator ControlNames Members
        // Each accessor returns the templated control name for one ControlDef id, for example
        // ResponsiveTable_MainAttributes_Customer for internal name Customer.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        public string ControlTitleCell()
        {
            return (string)this.GetControlNameFromId("TitleCell");
        }
        public string ControlTitleContainerTable()
        {
            return (string)this.GetControlNameFromId("TitleContainerTable");
        }
        public string ControlIcon()
        {
            return (string)this.GetControlNameFromId("Icon");
        }
        public string ControlTitleTextBlock()
        {
            return (string)this.GetControlNameFromId("TitleTextblock");
        }
        public string ControlCollapsibleImageContainer()
        {
            return (string)this.GetControlNameFromId("CollapsibleImageContainer");
        }
        public string ControlCollapsibleImage()
        {
            return (string)this.GetControlNameFromId("CollapsibleImage");
        }
        public string ControlAttributesContainerTable()
        {
            return (string)this.GetControlNameFromId("AttributesContainerTable");
        }
        #endregion

        #region ICardComponent Members

        // Resolves the external ToggleSubroutine method declared on the class,
        // 'ToggleCollapsibleSection({InternalName})', with the internal name filled in.
        public string EventToggleSubroutine()
        {
            return (string)this.GetEventNameFromId("ToggleSubroutine");
        }

        // The open and collapsed images, the icon class and the collapsed class all come from the
        // designer settings shared by every attributes section, not from per-node properties.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesNodeIconClass;   
        }

        public string GetCollapsedContainerThemeClass()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesCollapsedClass;
        }

        // Uses SectionClass, so when no class was set explicitly the Title-dependent default from
        // GetDefaultValue applies.
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();

        }

        #endregion

        #region IDescriptionsLayout Members

        // Regenerates the abstract markup, keeps only the children of its root element, and
        // replaces the content of every layout element matched by the slot's XPath. The slot is
        // the first layout child whose InternalName equals LayoutSlotName.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            // The generated wrapper element is dropped, so the matched layout element becomes the
            // container and is renamed below to this node's ResponsiveTable_ContainerNode name.
            string code = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode node in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "controlName", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = code;
            }
        }

        // Mirrors ApplyTransformation for the HTML generator: it uses GetWebForm and the slot's
        // HTML XPath, and sets the id attribute instead of controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string code = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode node in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "id", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = code;
            }
        }

        // Maps the layout slot's Action control name to this section's container name, so later
        // name remapping replaces the layout's placeholder with this node's control. The other
        // three maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region IVariablesGenerator Members

        // Declares at most one variable: the SDT-typed "{InternalName}_SDT" when BasedOnSDT is
        // set, for example Customer_SDT. Without an SDT the sequence is empty.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                // The custom type is built from the resolved SDT object, so BasedOnSdtObject must
                // resolve through the model here.
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Only a section bound to a whole SDT (BasedOnSDT set, level empty) gets a load stub,
        // which is a single comment line naming its variable. Both other cases return null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return null;
            }
            else
            {
                return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
            }
        }

        // The generated methods take no parameters, and KeepUserParameters returning false means
        // user-entered parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The body of the collapse toggle comes from the shared card helper, like the rest of the
        // card's collapsible behaviour.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        // Initialization code is appended to the caller's builder by the card helper.
        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // Clicks on the title text block and on the collapsible image both generate the same event
        // code.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);

        }
        #endregion

        // Resolves the SDTVariable declaration to its concrete name, the same name GetVariables
        // declares.
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        // Returns the SDT expression that child SDT nodes read from. A section bound to a whole
        // SDT uses its own variable. Otherwise the nearest SDT parent decides: a grid gives its
        // main SDT, and another attributes section is asked recursively. Example: a section under
        // Customer, which is bound to a whole SDT, returns Customer_SDT.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            BaseDesignerNode n = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (n is BaseGridNode)
            {
                return ((BaseGridNode)n).GetMainSDT();
            }
            if (n is AttributesNode)
            {
                return ((AttributesNode)n).GetLevelSDT();
            }
            // Reached when the enclosing SDT node is neither a grid nor an attributes section. The
            // message includes this node's internal name and the SDT element description.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        // Only a grid parent selects the first help id; a multiple-selection parent gets the same
        // id as any other parent, unlike in Align and InternalCaption.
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

        // Adds one child per candidate, in list order, copying each candidate's default
        // visibility. Without an SDT, useAttributes chooses between AttributeNode and
        // VariableNode. With an SDT, useAttributes is ignored and an SDTVariableNode is created
        // whose Field is the candidate's name.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute attr in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    //The node is pointing to a transaction or an external object that is not a SData Type. 
                    if (useAttributes)
                    {
                        //It is a transaction, we should create attributes.
                        AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
                        // The attribute child references the candidate's underlying object by its
                        // key.
                        attNode.Attribute = new KBObjectReference(attr.BasedOn.ObjKey);
                        attNode.Visible = attr.VisibleDefault;
                        this.AddNewChild(attNode);
                    }
                    else
                    {
                        //It is not a transactio, we should create variable nodes.
                        VariableNode variable = new VariableNode(this, this.FormDesignerPart);
                        // The variable child takes the candidate's BasedOn directly, so it keeps
                        // the same base definition without creating an attribute reference.
                        variable.BasedOn = attr.BasedOn;
                        variable.Visible = attr.VisibleDefault;
                        this.AddNewChild(variable);
                    }
                }
                else
                {
                    //We have a SDT basis, and the candidateAttributes comes from the SDT variable, 
                    //so we create SDT children
                    SDTVariableNode newSdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
                    // The SDT field is matched by name only, so candidate names must equal the
                    // SDT's element names.
                    newSdtVariableNode.Field = attr.Name;
                    newSdtVariableNode.Visible = attr.VisibleDefault;
                    this.AddNewChild(newSdtVariableNode);
                }
            }
        }
    }
}
