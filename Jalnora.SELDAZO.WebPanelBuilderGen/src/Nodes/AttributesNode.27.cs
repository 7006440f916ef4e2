/*
 * Models a form section that groups fields in a web panel designer and generates both its classic
 * HTML table and its responsive, abstract form markup. Its settings live in the node's property
 * bag, read through GetPropertyValue and SetPropertyValue. Which properties are shown and what
 * their defaults are depend on the root WebFormNode's generator kind, on the parent node and on
 * the Title. The two generator methods feed the transformation methods, which parse their output
 * and place it into the layout slot named by LayoutSlotName. When BasedOnSDT is set, the node also
 * declares an SDT variable and changes which children it accepts and how fields are inferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids in these declarations are the keys passed to GetControlNameFromId,
    // GetEventNameFromId and GetVariableNameFromId below, so they must match exactly, including
    // the casing of "TitleTextblock". Each name template carries an {InternalName} placeholder, so
    // every instance of the section gets its own control, event and variable names.
    [NodeDefinition("Attributes", false, @"LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SubroutineServer, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]

    [ControlDef("Icon", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]

    [MethodDef("TitleClick", MethodType_Enum.EventClient, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.EventClient, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.SubroutineServer, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]

    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        #region Design-time declarations 

        // The first twenty child types are always allowed. SDT field children are added only when
        // this section is based on an SDT, or when its grandparent is a FreeStyleGridNode bound to
        // a grid SDT. A nested AttributesNode is allowed only in the first of those two cases.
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

        // Inside a grid or a multiple-selection node the section shows as "Summary" instead of its
        // usual caption.
        public override string InternalCaption
        {
            get
            {
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    return "Summary";
                return base.InternalCaption;
            }
        }

        // These are the bulk-add commands offered on this node, in the order they are yielded.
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

        // An empty Title means GetWebForm emits no title row and the icon and collapse options are
        // hidden. It also chooses between the two default section classes.
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // The "Title:Collapsible" resolver ties this property's visibility to both Title and
        // Collapsible, matching the StartCollapsed case in IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Names the slot in the enclosing layout definition that this section fills. The
        // transformation methods and GetDescriptionsLayoutFromLayoutObject look the slot up by
        // this name.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Only "Left" and "Top" are offered. The default is recomputed when the parent changes,
        // through the DescriptionsLayout case of GetDefaultValue.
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
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            // Read through GetClassType rather than the plain property bag, so when no value is
            // stored the SectionClass default from GetDefaultValue applies.
            get { return GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }


        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        // Resolves the reference against the part's model. It returns null when BasedOnSDT is
        // null, and also when the referenced object is not an SDT, because of the as cast.
        public SDT BasedOnSdtObject
        {
            get
            {
                return this.BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Shows or hides properties in the designer. IconImage and Collapsible need the WorkWith
        // generator and a non-empty Title. StartCollapsed needs both of those and also Collapsible
        // set to true. For example, with WorkWith, Title "Details" and Collapsible false,
        // StartCollapsed is hidden. Align shows only under the Transaction generator, while
        // SectionClass and ResponsiveSizes show only under WorkWith.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "IconImage":
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWith)
                        return false;
                    return !string.IsNullOrEmpty(this.Title);
                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWith)
                        return false;
                    if (string.IsNullOrEmpty(this.Title))
                        return false;
                    return this.Collapsible;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Transaction;
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WorkWith;
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    // Under a free-style section, the SDT binding fields stay visible only once a
                    // binding already exists. Everywhere else they are always shown.
                    if (this.Parent is FreeStyleSectionNode)
                        return this.BasedOnSDT != null;
                    return true;
                default:
                    return true;
            }
        }

        // Computes a default for each property that declares a default resolver. It returns true
        // only when a non-null value was produced. An unrecognized property name throws instead of
        // returning false, so every property with a resolver attribute must have a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Align":
                    // Grid and multiple-selection parents align the section to the right, and
                    // every other parent aligns it to the left.
                    if (this.Parent is BaseGridNode)
                        value = AlignEnum.Right;
                    else if (this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // When no layout slot is assigned, the panel-wide designer setting applies.
                    // Otherwise the slot's own default from the layout definition is used.
                    if (string.IsNullOrEmpty(this.LayoutSlotName))
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    else
                        value = GetDescriptionsLayoutFromLayoutObject();
                    break;
                case "SectionClass":
                    // The default class comes from one of two designer settings, chosen by whether
                    // the section has a title.
                    if (string.IsNullOrEmpty(this.Title))
                        value = new ClassType(this.FormDesignerPart.Model,
                            this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                    else
                        value = new ClassType(this.FormDesignerPart.Model,
                            this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return (value != null);
        }

        // Searches the nearest LayoutContentNode ancestor's layout UI elements for an attributes
        // slot whose InternalName equals LayoutSlotName. When no slot matches, "Top" is returned.
        // If this node has no LayoutContentNode ancestor, the result of GetParent is dereferenced
        // directly.
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = this.GetParent<LayoutContentNode>()
                .GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)
                return "Top";

            return atts.DefaultDescriptionsLayout;
        }

        #endregion

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #region Generator Capabilities

        // Builds the classic HTML form for the section as a single table. Left alignment adds no
        // align attribute, so Left and the default look the same in the output. An optional title
        // row uses the "TextBlock_Subtitle" class, and a final row is filled in place by
        // WebFormHelper through the shared builder.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string,object> tableProperties = new Dictionary<string,object>();
            if(this.Align== AlignEnum.Right)
                tableProperties.Add("align", "right");
            else if (this.Align == AlignEnum.Center)
                tableProperties.Add("align", "center");

            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));

            if (!string.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                string titleTextBlock = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
                sb.Append(titleTextBlock);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());
                
            return sb.ToString();
        }

        // Builds the responsive form inside the card wrapper, so the start and end helper calls
        // must stay paired around the content. Each call also records the container table's name
        // in the root node's NonDeletableTables collection, which is a side effect beyond
        // producing the string.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            String name;
            sb = new StringBuilder();
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            name = (string)this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(name);

            // The container table gets the fixed class "LanviRaTable_TabularContentContainer", and
            // its cells are sized by this section's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(name, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        // The accessors below resolve the generated names of the controls and the toggle event for
        // the card-component helpers. Each one passes a declared id from the class attributes.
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
        public string EventToggleSubroutine()
        {
            return this.GetEventNameFromId("ToggleSubroutine");
        }

        // The images, icon class and collapsed class come from the panel-wide designer settings,
        // so every section in the panel shares them. Only the component class varies per node,
        // through SectionClass.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public string GetIconThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        public string GetComponentThemeClass()
        {
            return this.SectionClass.ToString();
        }
        #endregion

        #region Transformations

        // Fills this section's slot in the layout XML with the abstract form. The generated markup
        // must be well-formed XML with a single root element for LoadXml to accept it, and only
        // the root's inner XML is inserted, so the wrapper element is dropped. A slot named
        // LayoutSlotName must exist among layoutNode's direct children, because its XPath
        // expression selects the target nodes. Each target gets the responsive container's name as
        // controlName, and its contents are replaced.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument webformDocument = new XmlDocument();
            webformDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string webform = webformDocument.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = webform;
            }
        }

        // This works like ApplyTransformation but uses the classic HTML output and the slot's HTML
        // XPath. The container name is written to the "id" property instead of "controlName".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument webformDocument = new XmlDocument();
            webformDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string webform = webformDocument.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = webform;
            }
        }

        // Maps the slot's "Action" control name to this section's responsive container, so
        // references to the slot control are renamed to the generated table. The same slot lookup
        // precondition applies as in the transformations.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region Generations
        // Yields at most one variable, and only when the section is bound to an SDT. Its type is
        // set to that SDT, and it is registered under the "SDTVariable" id, whose declared
        // template gives the name "{InternalName}_SDT".
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                SDT s = (this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT);

                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(s, eDBType.GX_SDT));

                yield return new FormVariable(v, "SDTVariable");
            }
        }
        #endregion

        // Emits only a placeholder comment naming the SDT variable, and only for a section bound
        // to a whole SDT. It returns null when there is no binding or when a level is set.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // The generated methods take no parameters, and parameters entered by the user are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The toggle subroutine, initialization code and click events are all produced by the
        // shared card-component helper, which receives this node and its form part.
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // Clicks on the title text block and on the collapse image share one generated handler.
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        // Returns the variable expression that holds this section's SDT data. A section bound to a
        // whole SDT returns its own variable. Otherwise the nearest SDT-related ancestor decides:
        // a grid gives its main SDT, and an AttributesNode recurses upward, so a section bound to
        // a level under a parent bound to a whole SDT gets the parent's variable name. Any other
        // ancestor type throws.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }
            BaseDesignerNode levelDesignerNode = CommonHelpers.GetParentSDTNode(this);
            if (levelDesignerNode is BaseGridNode)
            {
                return (levelDesignerNode as BaseGridNode).GetMainSDT();
            }
            else if (levelDesignerNode is AttributesNode)
            {
                return (levelDesignerNode as AttributesNode).GetLevelSDT();
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        // Sections inside a grid link to a different help page than all other sections.
        public override int GetHelpPageId()
        {
            if (this.Parent is BaseGridNode)
                return 20003;
            return 19925;
        }

        // Adds one child per candidate, in list order, and an empty list adds nothing. Without an
        // SDT binding, useAttributes chooses between an attribute child referencing the
        // candidate's underlying object and a variable child based on it. With an SDT binding,
        // each candidate becomes an SDT field child selected by the candidate's name. The child's
        // Visible flag is always copied from VisibleDefault.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute attribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attribute2 = new AttributeNode(this, this.FormDesignerPart);
                        attribute2.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                        attribute2.Visible = attribute.VisibleDefault;
                        this.AddNewChild(attribute2);
                    }
                    else
                    {
                        VariableNode variable = new VariableNode(this, this.FormDesignerPart);
                        variable.BasedOn = attribute.BasedOn;
                        variable.Visible = attribute.VisibleDefault;
                        this.AddNewChild(variable);
                    }
                }
                else
                {
                    SDTVariableNode sdtVariable = new SDTVariableNode(this, this.FormDesignerPart);
                    sdtVariable.Field = attribute.Name;
                    sdtVariable.Visible = attribute.VisibleDefault;
                    this.AddNewChild(sdtVariable);
                }
            }
        }
    }
}
