/*
 * Defines a designer node for a web panel section that holds attributes, variables and other child
 * nodes, and generates that section's form markup, variables and event code. The class attributes
 * declare controls, an SDT variable, subroutines and events whose names are built from the node's
 * InternalName; the Control* and Event* accessors turn those ids into concrete names. Which
 * properties are shown, and their default values, depend on the root WebFormNode's generator, on
 * Title and Collapsible, on the parent node and on LayoutSlotName. GetWebForm builds a plain HTML
 * table, while GetAbstractWebForm builds a responsive table through CardComponentGeneratorHelper;
 * the layout transformation methods parse one of these outputs as XML and inject it into the
 * layout slot matched by LayoutSlotName. When BasedOnSDT is set, the node adds an SDT variable and
 * its children become SDT field nodes.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Icons = LanviRa.Resources.Icons;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below contains the {InternalName} placeholder, so two sections on one
    // form get distinct control, variable and event names. TitleClick and CollapsibleImageClick
    // are both produced by GenerateTitleClickEvent, while UserSDTLoad and ToggleSubroutine are
    // produced by the methods marked with BaseDesignerNodeMethodImplementer.
    [NodeDefinition("Attributes",
        false, "LanviRa.Resources.Icons, Attributes", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "Title")]
    [ControlDef("TitleContainerTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Output,
        "TitleContainerTable_{InternalName}")]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Output,
        "AttributesContainerTable_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Output,
        "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.Other, ControlVisibilityType_Enum.Output,
        "TextBlock_Attributes_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.Other, ControlVisibilityType_Enum.Output,
        "TitleCell_Attributes_{InternalName}")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Output, "{InternalName}_SDT")]
    [ControlDef("CollapsibleImage", ControlType_Enum.Other, ControlVisibilityType_Enum.Output,
        "CollapsibleImage_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Output,
        "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("Icon", ControlType_Enum.Other, ControlVisibilityType_Enum.Output, "Icon_{InternalName}")]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
        "'U_LoadSDT({InternalName})'")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Output,
        "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Output,
        "TextBlock_Attributes_{InternalName}.Click")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Output,
        "'ToggleCollapsibleSection({InternalName})'")]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // The first twenty child types are offered unconditionally. SDT field nodes are offered
        // only when this node or an enclosing free style grid supplies an SDT.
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

            // If the parent is not a BaseDesignerNode, the as-cast gives null and the grid branch
            // below is skipped.
            BaseDesignerNode parent = Parent as BaseDesignerNode;
            // The node's own SDT takes precedence. Nested AttributesNode children are allowed only
            // in this case, and they can resolve their SDT level through GetLevelSDT, which climbs
            // to an ancestor AttributesNode.
            if (BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (parent != null && parent.Parent is FreeStyleGridNode &&
                     ((FreeStyleGridNode)parent.Parent).GridSDT != null)
            {
                // This case covers a section that sits one level below a FreeStyleGridNode whose
                // GridSDT is set. SDT fields are allowed here, but nested sections are not.
                yield return typeof(SDTVariableNode);
            }
        }

        // Inside a grid or a multiple selection node, the section acts as the row summary and is
        // captioned "Summary". Elsewhere it uses the base caption.
        public override string InternalCaption
        {
            get
            {
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }
                return base.InternalCaption;
            }
        }

        // Each enumeration yields fresh command instances, so no command state is shared between
        // calls.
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

        #region Properties

        // An empty Title means no title row is emitted. It also hides IconImage, Collapsible and
        // StartCollapsed, and it selects the untitled default for SectionClass.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Only Image objects can be referenced. IsVisibleProperty shows this property only under
        // the ResponsiveTable generator and only when Title is set.
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        [Description("Icon")]
        [KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition()]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // The resolver depends on both Title and Collapsible, because IsVisibleProperty requires
        // all of them before it shows this flag.
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Holds the InternalName of a slot in the enclosing layout definition. When it is empty,
        // the section is not tied to a slot and takes its DescriptionsLayout default from the
        // designer settings.
        [DefaultValue("")]
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Allowed values are Left and Top. The default is recomputed when the parent changes,
        // because the layout slot lookup depends on ancestors.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        // The stored value is read through GetClassType. Its default switches between two settings
        // classes depending on whether Title is empty.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        [Category("SDT")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettingsAttribute(typeof (SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        // An empty level means this node owns the SDT variable. A non-empty level makes
        // GetLevelSDT take the SDT from an ancestor grid or section instead.
        [Category("SDT")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        // The default is recomputed whenever a node is added or removed, since the helper derives
        // it from this section's content.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Returns null when no SDT is referenced or when the referenced object is not an SDT,
        // because of the as-cast.
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference sdtRef = BasedOnSDT;
                return sdtRef == null ? null : sdtRef.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        #endregion

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Each case below relies on the root element being a WebFormNode, since it is cast
            // directly without a check.
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a FreeStyleSectionNode, the SDT properties appear only once BasedOnSDT
                    // already has a value. A new SDT therefore cannot be picked there, but an
                    // existing one stays visible.
                    if (Parent is FreeStyleSectionNode)
                    {
                        return BasedOnSDT != null;
                    }
                    return true;
                case "SectionClass":
                case "ResponsiveSizes":
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator ==
                           WebFormGenerators_Enum.ResponsiveTable;
                case "Align":
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator ==
                           WebFormGenerators_Enum.FlexContainer;
                // The icon and the collapse option exist only in the responsive table layout, and
                // only when the section has a title row to hold them.
                case "IconImage":
                case "Collapsible":
                    if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator !=
                        WebFormGenerators_Enum.ResponsiveTable)
                    {
                        return false;
                    }
                    return !String.IsNullOrEmpty(Title);
                // StartCollapsed needs three conditions: the responsive table generator, a
                // non-empty Title and Collapsible set to true.
                case "StartCollapsed":
                    if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator !=
                        WebFormGenerators_Enum.ResponsiveTable)
                    {
                        return false;
                    }
                    if (String.IsNullOrEmpty(Title))
                    {
                        return false;
                    }
                    return Collapsible;
                // Any property not listed above, such as Title or DescriptionsLayout, is always
                // shown.
                default:
                    return true;
            }
        }

        #region Get Default Values Methods

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The method returns true only when a value was produced. An unhandled property name
            // throws instead of returning false.
            value = null;
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    // Sections outside a layout slot use the global designer setting. Slotted
                    // sections use the default declared by their matching slot.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                    {
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                // Titled and untitled sections get different default classes from the settings, so
                // clearing Title changes the default look.
                case "SectionClass":
                    if (string.IsNullOrEmpty(Title))
                    {
                        value = new ClassType(FormDesignerPart.Model,
                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(FormDesignerPart.Model,
                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                AttributesSectionWithTitleDefaultClass);
                    }
                    break;
                case "Align":
                    // Summary sections inside grids default to right alignment, which matches the
                    // "Summary" caption case in InternalCaption.
                    if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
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
                default:
                    // This fires for any property that declares a default-value resolver but has
                    // no case here. The message includes the property name and the node Path.
                    throw new WebPanelDesignerException(
                        string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return value != null;
        }

        // Looks in the nearest LayoutContentNode ancestor's layout definition for an attributes
        // slot whose InternalName equals LayoutSlotName. The first match supplies the value, and
        // "Top" is the fallback when no slot matches.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts =
                GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType
                    <LayoutDefinitionAttributesNode>().
                    FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (atts == null) return "Top";

            return atts.DefaultDescriptionsLayout;
        }

        #endregion

        #region Code Generation

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Left alignment adds no align attribute; only Right and Center do. For example,
            // Center passes {"align":"center"} to BeginTable.
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> d = new Dictionary<string, object>();
            switch (Align)
            {
                case AlignEnum.Right:
                    d.Add("align", "right");
                    break;
                case AlignEnum.Center:
                    d.Add("align", "center");
                    break;
            }
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, d));
            // The title row appears only for a non-empty Title and uses the TextBlock_Subtitle
            // class. Its control name comes from the TitleTextblock id.
            if (!string.IsNullOrEmpty(Title))
            {
                sb.Append("<TR><TD>");
                string innerContent = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
                sb.Append(innerContent);
                sb.Append("</TD></TR>");
            }
            sb.Append("<TR><TD>");
            // The helper appends the child content directly into sb, which is passed by ref,
            // inside the single content cell.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
          
            return sb.ToString();
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The start and end helpers wrap the responsive table. In that wrapper, card elements
            // such as the title, icon and collapse image are presumably emitted from this node's
            // accessors.
            StringBuilder sb = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            string table = this.GetControlNameFromId("AttributesContainerTable");
            ((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(table);
            // The container uses the fixed class string and this node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(table, "LanviRaTable_TabularContentContainer",
                ResponsiveSizes, this, ref sb, webFormPart);
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        // Each Control* accessor maps one ControlDef id from the class attributes to that
        // control's concrete name for this node.
        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlTitleCell()
        {
            return this.GetControlNameFromId("TitleCell");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlTitleContainerTable()
        {
            return this.GetControlNameFromId("TitleContainerTable");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlIcon()
        {
            return this.GetControlNameFromId("Icon");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlTitleTextBlock()
        {
            return this.GetControlNameFromId("TitleTextblock");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId("CollapsibleImageContainer");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlCollapsibleImage()
        {
            return this.GetControlNameFromId("CollapsibleImage");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string EventToggleSubroutine()
        {
            // Resolves the MethodDef id ToggleSubroutine to its subroutine name, as declared in
            // the class attributes.
            return GetEventNameFromId("ToggleSubroutine");
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public KBObjectReference GetCollapsibleOpenImage()
        {
            // The collapse images, the icon class and the collapsed class come from the shared
            // designer settings rather than from per-node properties.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetIconThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCollapsedContainerThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetComponentThemeClass()
        {
            // Because SectionClass falls back to a Title-dependent default, the component class
            // changes with Title unless it is set explicitly.
            return SectionClass.ToString();
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // The abstract form is parsed as XML, and only the root element's inner XML is kept.
            // This drops the outer wrapper before injection.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string content = doc.DocumentElement.InnerXml;

            // The slot is chosen by matching its InternalName to LayoutSlotName. Its XPath
            // expression then selects the target nodes in the layout XML.
            LayoutDefinitionAttributesNode attLy = (LayoutDefinitionAttributesNode)layoutNode.Children.
                FirstOrDefault(n => n.InternalName == LayoutSlotName);

            // Every matched node gets the responsive container's name as controlName, and its
            // children are replaced with the same generated content.
            foreach (XmlNode actionXmlNode in xml.SelectNodes(attLy.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(actionXmlNode, "controlName", GetControlNameFromId("ResponsiveTable_ContainerNode"));
                actionXmlNode.InnerXml = content;
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // This mirrors ApplyTransformation for the HTML form. It uses GetWebForm output, the
            // slot's HTML XPath expression and the id attribute instead of controlName.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string content = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attLy = (LayoutDefinitionAttributesNode)layoutNode.Children.
                FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode actionXmlNode in htmlForm.SelectNodes(attLy.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(actionXmlNode, "id", GetControlNameFromId("ResponsiveTable_ContainerNode"));
                actionXmlNode.InnerXml = content;
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, 
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, 
            Dictionary<string, string> varAsControlNameMap)
        {
            // Only one mapping is added per section. Assigning through the indexer overwrites any
            // earlier entry for the same slot control name.
            LayoutDefinitionAttributesNode attLy = (LayoutDefinitionAttributesNode)layoutNode.Children.
                FirstOrDefault(n => n.InternalName == LayoutSlotName);

            // References to the slot's Action control are renamed to this section's responsive
            // container, which is the same name the transformations write into the layout.
            controlNameMap[attLy.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion

        #region Variables & Methods

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // A single variable is added only when an SDT is referenced. Its type is set from the
            // SDT, and it is tagged with the SDTVariable id so that its name follows the
            // VariableDef template.
            if (BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            // Placeholder load code is produced only when this node owns the SDT, meaning
            // BasedOnSDT is set and no level is chosen. For example, if the variable resolves to
            // Orders_SDT, the result is "// Load content in SDT Orders_SDT"; otherwise the method
            // returns null.
            if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel)) return null;

            return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No parameter list is supplied for any method of this node, and user-entered
            // parameters are not kept.
            return null;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            // Toggle code generation is delegated to the shared card helper, passing this node and
            // its form part.
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
        }

        [
            System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            // A single generator handles both TitleClick and CollapsibleImageClick, so clicking
            // the title or the image produces the same handler code.
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);
        }

        #endregion

        #region SDT

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        // When this node owns the SDT, its own variable name is returned. Otherwise the method
        // climbs: a grid ancestor supplies its main SDT, and a section ancestor recurses. For
        // example, a nested section with a level set, under a section with BasedOnSDT and no
        // level, gets the outer section's variable name.
        internal string GetLevelSDT()
        {
            if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode ascendant = CommonHelpers.GetParentSDTNode(this);

            if (ascendant is BaseGridNode)
            {
                return ((BaseGridNode)ascendant).GetMainSDT();
            }
            if (ascendant is AttributesNode)
            {
                return ((AttributesNode)ascendant).GetLevelSDT();
            }

            // This is reached when the ascendant is neither a grid nor a section. The message
            // includes the node name and the SDT element description.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
                    this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }

        #endregion

        public override int GetHelpPageId()
        {
            // Sections inside grids point to a different help page id than standalone sections.
            if (this.Parent is BaseGridNode)
            {
                return 20003;
            }
            return 19925;
        }

        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // One child is added per candidate, in list order; an empty list adds nothing. When an
            // SDT is set, each child is an SDT field named after the candidate, and useAttributes
            // is ignored.
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // The attribute child references the candidate's underlying object by key,
                        // and its Visible flag is copied from the candidate's VisibleDefault.
                        AttributeNode n = new AttributeNode(this, FormDesignerPart);
                        n.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        n.Visible = candidateAttribute.VisibleDefault;
                        AddNewChild(n);
                    }
                    else
                    {
                        // When attributes are not wanted, a variable based on the same definition
                        // is added instead, with the same visibility.
                        VariableNode n = new VariableNode(this, FormDesignerPart);
                        n.BasedOn = candidateAttribute.BasedOn;
                        n.Visible = candidateAttribute.VisibleDefault;
                        AddNewChild(n);
                    }
                }
                else
                {
                    SDTVariableNode n = new SDTVariableNode(this, FormDesignerPart);
                    n.Field = candidateAttribute.Name;
                    n.Visible = candidateAttribute.VisibleDefault;
                    AddNewChild(n);
                }
            }
        }
    }
}
