/*
 * Defines the designer node for an attributes section of a web panel: it declares which child
 * nodes it accepts, which commands it offers and which properties it exposes, and it turns its
 * contents into form markup. Property visibility and defaults come from IsVisibleProperty and
 * GetDefaultValue, which read the root WebFormNode's generator and the panel designer settings.
 * GetWebForm builds a plain HTML table, while GetAbstractWebForm builds the responsive form and
 * registers its container table as non-deletable. The layout transformation methods splice either
 * output into the layout slot matched by LayoutSlotName. When BasedOnSDT is set, the section also
 * contributes an SDT variable and load code, and nested sections find their SDT through
 * GetLevelSDT.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.OS;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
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
using Jalnora.SELDAZO.Visualizer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef entries give each generated element an id and a
    // name template containing {InternalName}; the Control*, Event* and BasedOnSDTVariableName
    // members look these up by id through GetControlNameFromId, GetEventNameFromId and
    // GetVariableNameFromId.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.DesignTime, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.DesignTime, "Icon_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.DesignTime, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.DesignTime, "{InternalName}_SDT", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Internal, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Client, MethodVisibilityType_Enum.DesignTime, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Client, MethodVisibilityType_Enum.DesignTime, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.DesignTime, "'ToggleCollapsibleSection({InternalName})'", true)]


    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // These twenty child types are accepted on every section; the SDT-related types are
            // added only in the cases checked below.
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

            // A section bound to an SDT also accepts SDT field nodes and nested attributes
            // sections, which GetLevelSDT resolves against this one. Otherwise, when this
            // section's parent sits directly in a free-style grid that has GridSDT set, only SDT
            // field nodes are added, and nested sections are not.
            if (this.BasedOnSDT != null)
            {
                yield return typeof(SDTVariableNode);
                yield return typeof(AttributesNode);
            }
            else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
                yield return typeof(SDTVariableNode);
        }

        public override string InternalCaption
        {
            get
            {
                // Under a grid or a multiple selection the section is captioned "Summary" instead
                // of the inherited caption.
                if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                    return "Summary";
                else
                    return base.InternalCaption;
            }
        }

        #region Commands
        /// <summary>
        /// Get the list of commands associated to the node.
        /// </summary>
        /// <returns>List of commands associated to the node</returns>
        /// 
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The same eight commands are offered on every section, whether or not it is bound to
            // an SDT.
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

        #region Node properties
        /// <summary>
        /// Title for the section
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            // Each property is stored in the node's property bag under a key equal to its own
            // name; IsVisibleProperty and GetDefaultValue switch on those same strings, so a
            // rename must change all of them together.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Icon for the section
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Title")]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            // Shown in the property grid only for the abstract generator and a non-empty Title, as
            // IsVisibleProperty decides.
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        /// <summary>
        /// Define if the section is collapsible in run-time
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            // Like IconImage, visible only for the abstract generator with a non-empty Title.
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        /// <summary>
        /// Define if collapsible sections start collapsed or not
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        public bool StartCollapsed
        {
            // Visible only when all three hold: abstract generator, non-empty Title and
            // Collapsible set to true.
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        /// <summary>
        /// Name of the layout slot where the node is located
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            // Read-only in the grid; it is the key that matches this section to a
            // LayoutDefinitionAttributesNode in the layout, and when empty the DescriptionsLayout
            // default comes from the designer settings instead of the layout.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Define the position of descriptions for variables
        /// </summary>
        [NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set
            {
                // The default for this value depends on LayoutSlotName; see the DescriptionsLayout
                // case in GetDefaultValue.
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

        /// <summary>
        /// Define the alignment property for the attribute table
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public AlignEnum Align
        {
            // Visible only for the v8 generator; its default is Right under a grid or multiple
            // selection and Left elsewhere.
            get { return GetPropertyValue<AlignEnum>("Align"); }
            set { SetPropertyValue("Align", value); }
        }

        /// <summary>
        /// Define the class to apply to section table
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            // Read through GetClassType rather than GetPropertyValue; its default comes from
            // GetDefaultValue and differs depending on whether Title is empty.
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        /// <summary>
        /// Define the SDT (if any) that this section is based on
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            // Setting this changes the accepted child types, adds the SDT variable in
            // GetVariables, enables the load code and alters how inferred children are built.
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        public SDT BasedOnSdtObject
        {
            get
            {
                // Null when BasedOnSDT is unset, and null as well when the referenced object is
                // not an SDT, because of the as cast.
                return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        /// <summary>
        /// Define the SDT level that this section is based on
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            // When non-empty, GenerateLoadSDTHelperCode returns null and GetLevelSDT asks the
            // enclosing SDT node instead of returning this section's own variable.
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Define the responsive size
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            // Its default comes from WebFormHelper for attributes sections, and GetAbstractWebForm
            // passes it to the responsive layout.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region IIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Properties tied to one generator are hidden under the other: SectionClass,
            // ResponsiveSizes, Collapsible, IconImage and StartCollapsed need the abstract
            // generator, and Align needs v8.
            switch (propertyName)
            {
                case "SectionClass":
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                case "StartCollapsed":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !String.IsNullOrEmpty(Title) && Collapsible;
                case "Align":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.v8;
                case "BasedOnSDTLevel":
                case "BasedOnSDT":
                    // The SDT properties stay visible everywhere except under a free-style
                    // section, where they show only once an SDT has already been chosen.
                    return !(this.Parent is FreeStyleSectionNode) ? true : (BasedOnSDT != null);
                case "Collapsible":
                case "IconImage":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !String.IsNullOrEmpty(Title);
            }


            // Any property not listed, such as Title, LayoutSlotName or DescriptionsLayout, is
            // always visible.
            return true;
        }

        #endregion

        #region IGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Returns true only when a value was produced; an unlisted property name throws, so
            // each property that declares a default value resolver needs a case here.
            value = null;
            switch (propertyName)
            {
                case "SectionClass":
                    {
                        // Example: a Title of "Customer" takes
                        // AttributesSectionWithTitleDefaultClass, while a null or empty Title
                        // takes AttributesSectionWithoutTitleDefaultClass.
                        if (!String.IsNullOrEmpty(Title))
                            value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
                        else
                            value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                        break;
                    }
                case "Align":
                    // Sections under a grid or multiple selection default to right alignment;
                    // every other section defaults to left.
                    if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                        value = AlignEnum.Right;
                    else
                        value = AlignEnum.Left;
                    break;
                case "DescriptionsLayout":
                    // A section placed in a layout slot takes that slot's default, which is "Top"
                    // when the slot cannot be found; a section outside any slot uses the panel
                    // designer setting.
                    if (!string.IsNullOrEmpty(LayoutSlotName))
                        // The layout has a descriptionslayout value 
                        value = GetDescriptionsLayoutFromLayoutObject();
                    else
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
                    break;
                case "ResponsiveSizes":
                    // The responsive sizes default is computed by WebFormHelper from this node.
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    // Reached only for a property with no case above; the message includes the
                    // property name and this node's path.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // value stays null only if a resolver itself returned null, and then false tells the
            // caller that no default was found.
            return value != null;
        }

        /// <summary>
        /// Get the descriptions layout from the layout
        /// </summary>
        /// <returns>descriptions layout from the layout</returns>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // Searches the layout definition of the nearest LayoutContentNode ancestor for an
            // attributes slot whose InternalName equals LayoutSlotName; if several share the name,
            // the first one is used.
            LayoutDefinitionAttributesNode attributesLayoutNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (attributesLayoutNode == null)
                return "Top";    // Not found, the default one will be applied
            else
                return attributesLayoutNode.DefaultDescriptionsLayout;
        }

        #endregion

        #region Web form generation

        public String[][] GetRowsCells()
        {
            // Row and cell layout is computed entirely by WebFormHelper from this node.
            return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Return the HTML code for the web form to be shown during form development.
        /// </summary>
        /// <param name="webFormPart">Web form part</param>
        /// <returns>Control HTML code</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;

            sb = new StringBuilder();

            // Left alignment writes no align attribute, so the table keeps the HTML default; only
            // Center and Right are written out.
            Dictionary<string, object> tableProperties = new Dictionary<string, object>();
            if (this.Align == AlignEnum.Center)
                tableProperties.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                tableProperties.Add("align", "right");

            // The outer table has empty id and class arguments and carries only the alignment
            // properties collected above.
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));

            // The title row is emitted only for a non-empty Title, and its textblock uses the
            // TitleTextblock control name so it matches the declared control.
            if (!String.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                String sWebForm = WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title);
                sb.Append(sWebForm);
                sb.Append("</TD></TR>");
            }

            // Child content goes into a single cell of its own row;
            // GenerateAttributesInFormSection appends directly to sb through the ref parameter.
            sb.Append("<TR><TD>");
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            // Closes the table opened above, so the title and content rows stay inside it.
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        #endregion

        #region Abstract web form generation

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Start and end markup come from the shared card helper, and the two calls must stay
            // paired around the content generated between them.
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            // The container table's control name is added to the root form's NonDeletableTables
            // before the content is generated into it.
            string dataSourceLayoutControlID = this.ControlAttributesContainerTable();
            ((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(dataSourceLayoutControlID);
            // The content is laid out responsively inside that container, using the fixed string
            // argument and this section's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(dataSourceLayoutControlID, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref sb, webFormPart);
            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }

        #endregion

        #region Controls

        /// <summary>
        /// Return the responsive table container control identifier name
        /// </summary>
        public String ControlResponsiveTable_ContainerNode()
        {
            // Each Control* method returns the name defined by the ControlDef with the same id, so
            // the id strings here must match those definitions exactly.
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        /// <summary>
        /// Return the title cell control identifier name
        /// </summary>
        public String ControlTitleCell()
        {
            return this.GetControlNameFromId("TitleCell");
        }

        /// <summary>
        /// Return the title table container control identifier name
        /// </summary>
        public String ControlTitleContainerTable()
        {
            return this.GetControlNameFromId("TitleContainerTable");
        }

        /// <summary>
        /// Return the Icon control identifier name
        /// </summary>
        public String ControlIcon()
        {
            return this.GetControlNameFromId("Icon");
        }

        /// <summary>
        /// Return the TitleTextBlock control identifier name
        /// </summary>
        public String ControlTitleTextBlock()
        {
            // The id is "TitleTextblock" with a lowercase b, as in its ControlDef; any other
            // spelling would not match it.
            return this.GetControlNameFromId("TitleTextblock");
        }

        /// <summary>
        /// Return the CollapsibleImageContainer control identifier name
        /// </summary>
        public String ControlCollapsibleImageContainer()
        {
            return this.GetControlNameFromId("CollapsibleImageContainer");
        }

        /// <summary>
        /// Return the CollapsibleImage control identifier name
        /// </summary>
        public String ControlCollapsibleImage()
        {
            return this.GetControlNameFromId("CollapsibleImage");
        }

        /// <summary>
        /// Return the AttributesContainerTable control identifier name
        /// </summary>
        public String ControlAttributesContainerTable()
        {
            return this.GetControlNameFromId("AttributesContainerTable");
        }

        /// <summary>
        /// Return the toggle collapsible subroutine identifier name
        /// </summary>
        public String EventToggleSubroutine()
        {
            // Resolves the event name from the MethodDef with id "ToggleSubroutine".
            return this.GetEventNameFromId("ToggleSubroutine");
        }
        #endregion

        #region Layout

        /// <summary>
        /// Return the UIPart open image that is used
        /// </summary>
        public KBObjectReference GetCollapsibleOpenImage()
        {
            // The open and collapsed images are read from the panel designer settings, so they are
            // the same for every attributes section in the panel.
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        /// <summary>
        /// Return the UIPart collapsed image that is used
        /// </summary>
        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

        public String GetIconThemeClass()
        {
            // Like the images, the icon and collapsed-container classes are panel-wide settings
            // rather than per-node properties.
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
        }
        public String GetCollapsedContainerThemeClass()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }
        #endregion

        #region IDynamicLayoutContentNode
        public String GetComponentThemeClass()
        {
            // The component class is the text form of SectionClass, so a section without an
            // explicit class uses its title-dependent default.
            return this.SectionClass.ToString();
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument document = new XmlDocument();
            // The abstract form is parsed as XML and only the root element's inner XML is kept,
            // which drops the wrapper element; LoadXml throws XmlException if the generated markup
            // is not well-formed.
            document.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string generatedWebForm = document.DocumentElement.InnerXml;
            // Finds this section's slot among the layout node's direct children by LayoutSlotName;
            // that slot's XPath then selects the target nodes in the layout XML.
            LayoutDefinitionAttributesNode attributesLayoutNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
            XmlNodeList selectedNodes = xml.SelectNodes(attributesLayoutNode.AttributesTableXpathSearchExpression);
            // Every matched node gets this section's responsive container as its controlName, and
            // its content is replaced wholesale; if the XPath matches nothing, the layout is left
            // unchanged.
            foreach (XmlNode node in selectedNodes)
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = generatedWebForm;
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            XmlDocument document = new XmlDocument();
            // Same steps as ApplyTransformation, but using the plain HTML form from GetWebForm,
            // the slot's HTML XPath, and the id attribute instead of controlName.
            document.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string generatedWebForm = document.DocumentElement.InnerXml;
            LayoutDefinitionAttributesNode attributesLayoutNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
            XmlNodeList selectedNodes = htmlForm.SelectNodes(attributesLayoutNode.AttributesTableHTMLXpathSearchExpression);
            foreach (XmlNode node in selectedNodes)
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = generatedWebForm;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode attributesLayoutNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
            // Maps the slot's "Action" control name to this section's responsive container name;
            // the indexer overwrites any entry already stored under that key, and the variable
            // maps are left untouched.
            controlNameMap[attributesLayoutNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // Sections without an SDT yield nothing; an SDT section yields exactly one variable,
            // registered under the "SDTVariable" id.
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varsPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The variable is typed as a single item of the chosen SDT. If the reference does
                // not resolve to an SDT, the cast gives null.
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));
                // The "SDTVariable" id ties this variable to its VariableDef, so
                // BasedOnSDTVariableName can later find its name.
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public String GenerateLoadSDTHelperCode()
        {
            // No load code is produced when the section has no SDT or names a level, since a level
            // is read from an enclosing SDT, as GetLevelSDT shows.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;

            // The subroutine body is a single comment line: "// Load content in SDT " followed by
            // this section's SDT variable name.
            return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No generated method of this node declares parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-edited parameters are never kept for any of this node's methods.
            return false;
        }
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            // Toggle code, initialization code and click events all come from the card helper, the
            // same one that writes the abstract form's start and end.
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }
        public void AppendInitializationCode(StringBuilder sb)
        {
            // Appends to the caller's builder rather than returning text.
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
            // One generator serves both the collapsible image click and the title click, so both
            // events run the same code.
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }
        #endregion

        #region Aux
        internal String BasedOnSDTVariableName()
        {
            // Resolves the name from the VariableDef with id "SDTVariable", the variable produced
            // by GetVariables.
            return this.GetVariableNameFromId("SDTVariable");
        }
        internal String GetLevelSDT()
        {
            // A root SDT section, with an SDT set and no level, is its own source and returns its
            // own variable name.
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            // Otherwise the nearest enclosing SDT node decides: a grid supplies its main SDT, and
            // an attributes section recurses. Example: section B with a level, inside section A
            // with an SDT and no level, calls A.GetLevelSDT and gets A's variable name.
            BaseDesignerNode parentSdt = CommonHelpers.GetParentSDTNode(this);

            if (parentSdt is BaseGridNode)
                return (parentSdt as BaseGridNode).GetMainSDT();
            else if (parentSdt is AttributesNode)
                return (parentSdt as AttributesNode).GetLevelSDT();

            // With no usable SDT ancestor, the exception names this section and the SDT element
            // built from BasedOnSdtObject and BasedOnSDTLevel.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }
        #endregion

        #region Methods

        public override int GetHelpPageId()
        {
            // Sections directly under a grid open a different help page from all other sections.
            return (this.Parent is BaseGridNode) ? 20003 : 19925;
        }
        #endregion

        #region Infer Attributes Content

        /// <summary>
        /// Infer the attributes content reading from the form "attributesContent" attribute
        /// </summary>
        /// <param name="candidateAttributes"> Candidate attribute names</param>
        /// <param name="useAttributes"> Use attributes or variables</param>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Add the child
            foreach (AbstractAttribute attribute in candidateAttributes)
            {
                // AddNewChild is called once per candidate, in list order, and an empty list adds
                // nothing; with an SDT set, useAttributes is ignored and every candidate becomes
                // an SDT field node.
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // Create a new child attribute node and insert it into the structure
                        AttributeNode newAttribute = new AttributeNode(this, this.FormDesignerPart);
                        // The attribute node refers to the candidate's BasedOn object by its key.
                        newAttribute.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                        // Each new child's visibility is taken from the candidate's
                        // VisibleDefault.
                        newAttribute.Visible = attribute.VisibleDefault;

                        this.AddNewChild(newAttribute);
                    }
                    else
                    {
                        // Create a new child variable node and insert it into the structure
                        VariableNode newVariable = new VariableNode(this, this.FormDesignerPart);
                        // The variable node takes the candidate's BasedOn directly rather than a
                        // key reference.
                        newVariable.BasedOn = attribute.BasedOn;
                        newVariable.Visible = attribute.VisibleDefault;

                        this.AddNewChild(newVariable);
                    }
                }
                else
                {
                    // Create a new child sdt variable node and insert it into the structure
                    SDTVariableNode newSDTVariable = new SDTVariableNode(this, this.FormDesignerPart);
                    // The SDT field is matched by the candidate's Name, so the names must match
                    // fields of the chosen SDT.
                    newSDTVariable.Field = attribute.Name;
                    newSDTVariable.Visible = attribute.VisibleDefault;

                    this.AddNewChild(newSDTVariable);
                }
            }
        }

        #endregion

    }
}
