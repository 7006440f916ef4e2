/*
 * Defines the designer node for a labelled section of attributes, variables and other content,
 * usually filled from a Transaction, Data Provider or SDT. The properties live in the node's
 * property bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty and
 * GetDefaultValue decide which properties are shown and what values they start with, based on the
 * active web form generator, the Title and the parent node. The node renders its section in one of
 * two ways: GetWebForm builds a classic HTML table and GetAbstractWebForm builds a responsive
 * card. The ApplyTransformation methods place that output into the layout slot whose name matches
 * LayoutSlotName. When BasedOnSDT is set, the node also adds a collection variable and generated
 * code for loading the SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node representing a table with one or more columns where all of them are provided with a label.
    /// This kind of node is used to show attributes of a Transaction or of a BC.
    /// </summary>
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties ="Title")]
    [ControlDef("TitleTextblock", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.ContainerNode, ControlVisibilityType_Enum.Public, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ContainerNode, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.DomainControl, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        #region Protected Methods

        // Lists the child node types the designer allows under this section. The fixed types come
        // first, then SDT-related types depending on how the section is bound.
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
            // Without its own SDT, it accepts SDT fields only when its grandparent is a free style
            // grid that has a GridSDT.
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

        // Inside a grid or a multiple selection, the section is captioned "Summary" instead of the
        // base caption.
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

        // The commands are created each time the sequence is enumerated, and always in this order.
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

        // An empty Title removes the title row from GetWebForm. It also hides IconImage,
        // Collapsible and StartCollapsed, and switches the SectionClass default to the
        // without-title class.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                this.SetPropertyValue("Title", value);
            }
        }

        // The reference is limited to Image objects. IsVisibleProperty shows it only under the
        // WorkWithPlus generator with a non-empty Title.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        public KBObjectReference IconImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("IconImage");
            }
            set
            {
                this.SetPropertyValue("IconImage", value);
            }
        }

        // Visible under the same conditions as IconImage: WorkWithPlus with a non-empty Title.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get
            {
                return GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                this.SetPropertyValue("Collapsible", value);
            }
        }

        // Shown only when Title is non-empty and Collapsible is true, under WorkWithPlus.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get
            {
                return GetPropertyValue<bool>("StartCollapsed");
            }
            set
            {
                this.SetPropertyValue("StartCollapsed", value);
            }
        }


        // Names the slot of the enclosing layout that this section fills. The transformation
        // methods and GetDescriptionsLayoutFromLayoutObject look up the slot by this name. While
        // the name is empty, DescriptionsLayout falls back to the designer settings.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        // Accepts Left or Top. Its default is resolved by GetDefaultValue from either the settings
        // or the layout slot.
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get
            {
                return GetPropertyValue<string>("DescriptionsLayout");
            }
            set
            {
                this.SetPropertyValue("DescriptionsLayout", value);
            }
        }

        // Only Center and Right add an align attribute in GetWebForm. Left produces no attribute.
        // The property is visible only under the Advantage generator.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            get
            {
                return GetPropertyValue<AlignEnum>("Align");
            }
            set
            {
                this.SetPropertyValue("Align", value);
            }
        }

        // The getter goes through GetClassType instead of the plain property bag. GetDefaultValue
        // chooses the with-title or without-title settings class depending on Title.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get
            {
                return GetClassType(this, "SectionClass");
            }
            set
            {
                this.SetPropertyValue("SectionClass", value);
            }
        }

        // When set, GetVariables adds a collection variable of this SDT, and child inference
        // creates SDT field nodes instead of attributes or variables.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDT", value);
            }
        }

        // The cast to object makes the null test a plain reference comparison, bypassing any ==
        // operator the reference type may define. The result is null when no SDT is referenced or
        // when the referenced object is not an SDT.
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference sdtReference = this.BasedOnSDT;
                object sdtObject = ((object)sdtReference == null) ? null : sdtReference.GetKBObject(this.FormDesignerPart.Model);
                return sdtObject as SDT;
            }
        }

        // Empty means the section is bound to the root of its own SDT variable. GetLevelSDT and
        // GenerateLoadSDTHelperCode both branch on this.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get
            {
                return GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDTLevel", value);
            }
        }

        // The default comes from WebFormHelper and is recomputed by the resolver named
        // OnAddOrRemoveNode.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }


        // Each case returns the visibility of one property. Any property not listed stays visible.
        // The generator is read from the root WebFormNode of the designer part.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Align":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Advantage);
                // Under a FreeStyleSectionNode, the SDT binding fields are shown only once
                // BasedOnSDT already holds a value. Under any other parent they are always shown.
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    if (this.Parent is FreeStyleSectionNode)
                        return (this.BasedOnSDT != null);
                    return true;
                case "ResponsiveSizes":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus);
                case "IconImage":
                case "Collapsible":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus) && String.IsNullOrEmpty(Title) == false;
                case "StartCollapsed":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus) && String.IsNullOrEmpty(Title) == false && this.Collapsible;
                case "SectionClass":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus);
                default:
                    return true;
            }
        }

        #endregion

        #region DefaultResolvers

        // Reports whether a default exists by returning true when the computed value is non-null.
        // A property name with no case here throws WebPanelDesignerException instead of returning
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    // For example, an empty LayoutSlotName takes DescriptionsLayout from
                    // WebPanelDesignerSettings. A slot name of "Main" reads that slot's
                    // DefaultDescriptionsLayout, or "Top" if no slot has that name.
                    if (String.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
                    }
                    else
                    {
                        value = this.GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                case "SectionClass":
                    if (String.IsNullOrEmpty(this.Title))
                    {
                        value = new ClassType(this.FormDesignerPart.KBObject.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.KBObject.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
                    }
                    break;
                // Sections placed in a grid or a multiple selection default to Right alignment.
                // All others default to Left.
                case "Align":
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    {
                        value = Nodes.AttributesNode.AlignEnum.Right;
                    }
                    else
                    {
                        value = Nodes.AttributesNode.AlignEnum.Left;
                    }
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }

        #endregion

        // Searches the layout definition of the nearest LayoutContentNode ancestor for the
        // attributes slot whose InternalName equals LayoutSlotName. If none matches, it returns
        // "Top".
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode nodeLayoutDefinitionAttributesNode = this.GetParent<LayoutContentNode>()
                .GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(
                    atts => atts.InternalName == this.LayoutSlotName);
            if (nodeLayoutDefinitionAttributesNode == null)
                return "Top";
            return nodeLayoutDefinitionAttributesNode.DefaultDescriptionsLayout;
        }

        // Hands the row and cell layout of this section to WebFormHelper.
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #region IWebFormGenerator Members

        // Builds a one-column HTML table: an optional title row with a subtitle text block, then
        // one row whose content WebFormHelper writes directly into the shared builder.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
            if (this.Align == AlignEnum.Center)
            {
                htmlAttributes.Add("align", "center");
            }
            else if (this.Align == AlignEnum.Right)
            {
                htmlAttributes.Add("align", "right");
            }

            // The table carries the align attribute only when Align is Center or Right.
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, htmlAttributes));
            if (!String.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                string titleSubtitle = WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title);
                sb.Append(titleSubtitle);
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

        // Wraps the responsive attributes table between the card start and end markup from
        // CardComponentGeneratorHelper. The start and end calls must bracket the content in this
        // order.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder tableAbstractWebform = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(tableAbstractWebform, this);
            // The container table's control name is added to the root WebFormNode's
            // NonDeletableTables on every call before the table is generated.
            string attributesTableCode = this.ControlAttributesContainerTable();
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesTableCode);

            WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTableCode, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref tableAbstractWebform, webFormPart);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(tableAbstractWebform);
            return tableAbstractWebform.ToString();
        }

        #endregion

        #region PartableControls

        // Each Control method resolves a control id declared by a ControlDef attribute on this
        // class to the node's actual control name.
        public string ControlResponsiveTable_ContainerNode()
        {
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return this.GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return this.GetControlNameFromId("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return this.GetControlNameFromId("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return this.GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return this.GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }

        // Resolves the ToggleSubroutine method id from the MethodDef attributes to its event name.
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }

        // The collapse images, the icon class and the collapsed class all come from
        // WebPanelDesignerSettings, not from this node, so they are shared by every attributes
        // section in the object.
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

        // The card's theme class is the current SectionClass, including its resolved default.
        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }

        #endregion

        // Renders the abstract web form, parses it as XML and keeps only the inner XML of its root
        // element. Every node that the matching slot's XPath selects then has its content replaced
        // and its controlName set to the responsive table name. This expects the abstract form to
        // be well-formed XML and a slot named LayoutSlotName to exist among the layout node's
        // children.
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument docHttp = new XmlDocument();
            docHttp.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            XmlNode newChildToInstert = docHttp.DocumentElement;
            string newInnerXml = newChildToInstert.InnerXml;
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode attNodeXml in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(attNodeXml, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                attNodeXml.InnerXml = newInnerXml;
            }
        }

        // The HTML counterpart of ApplyTransformation. It uses GetWebForm and the slot's HTML
        // XPath, and sets an id instead of a controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument docHttp = new XmlDocument();
            docHttp.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            XmlNode newChildToInstert = docHttp.DocumentElement;
            string newInnerXml = newChildToInstert.InnerXml;
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode attNodeXml in htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(attNodeXml, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                attNodeXml.InnerXml = newInnerXml;
            }
        }

        // Maps the slot's "Action" control name to this node's responsive table name. The indexer
        // overwrites any earlier entry for the same slot control.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[attributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #region IVariablesGenerator Members

        // Yields one variable under the "SDTVariable" id when BasedOnSDT is set, typed as a
        // collection of that SDT. Otherwise it yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.KBObject.Model) as SDT;
                Variable v = new Variable(varsPart);
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.COLLECTION));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Code is produced only for a section bound to the root of its own SDT, meaning BasedOnSDT
        // is set and BasedOnSDTLevel is empty. It returns a single comment line naming the SDT
        // variable. Null means there is nothing to generate.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null)
                return null;

            if (!String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        // These methods take no generated parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The toggle, initialization and click code is shared with other card components through
        // CardComponentGeneratorHelper, given this node and its designer part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // One implementation serves both the title click and the collapse image click, so both
        // events run the same generated code.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        #endregion

        // Resolves the variable declared by the SDTVariable VariableDef to its actual name.
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Returns the name of the SDT variable or expression that this section's fields read from.
        // A section bound to the root of its own SDT uses its own variable. Otherwise the nearest
        // SDT-bound ancestor decides: a grid gives its main SDT, and an attributes node answers
        // recursively. Any other ancestor, or none, throws.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            // For example, a section with a level set inside a root-bound attributes section
            // resolves to the parent's own SDT variable through the recursive call.
            BaseDesignerNode n = CommonHelpers.GetParentSDTNode(this);
            if (n is BaseGridNode)
            {
                return (n as BaseGridNode).GetMainSDT();
            }
            else if (n is AttributesNode)
            {
                return (n as AttributesNode).GetLevelSDT();
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        // Chooses between two help pages depending on whether the section sits inside a grid.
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

        // Adds one child per candidate, in list order, copying VisibleDefault to the child. An
        // empty list adds nothing. BasedOnSDT is checked for each candidate and decides the child
        // type: an SDT field named after the candidate when set, otherwise an attribute or a
        // variable depending on useAttributes.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute abstractAtt in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // The attribute child references the candidate's BasedOn object by its
                        // key.
                        AttributeNode att = new AttributeNode(this, base.FormDesignerPart);
                        att.Attribute = new KBObjectReference(abstractAtt.BasedOn.ObjKey);
                        att.Visible = abstractAtt.VisibleDefault;
                        this.AddNewChild(att);
                    }
                    else
                    {
                        // The variable child reuses the candidate's BasedOn value directly instead
                        // of a key reference.
                        VariableNode var = new VariableNode(this, base.FormDesignerPart);

                        var.BasedOn = abstractAtt.BasedOn;
                        var.Visible = abstractAtt.VisibleDefault;
                        this.AddNewChild(var);
                    }
                }
                else
                {
                    SDTVariableNode sdtVar = new SDTVariableNode(this, base.FormDesignerPart);
                    sdtVar.Field = abstractAtt.Name;
                    sdtVar.Visible = abstractAtt.VisibleDefault;
                    this.AddNewChild(sdtVar);
                }
            }
        }
    }
}
