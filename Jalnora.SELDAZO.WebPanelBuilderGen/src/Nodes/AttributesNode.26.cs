/*
 * Represents an attributes section in the web panel designer: it limits which child nodes it
 * accepts, exposes its section properties, and decides whether each property is visible and what
 * its default is. It then renders its children as a classic table (GetWebForm) or as a responsive
 * card component (GetAbstractWebForm). When the node sits in a layout slot, the
 * ApplyTransformation methods insert that markup into the layout XML, matching the slot whose
 * InternalName equals LayoutSlotName. When BasedOnSDT is set, the node also declares an SDT-typed
 * variable and a load-method stub. GetLevelSDT resolves which SDT expression the node's fields
 * read from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Xml;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editor;
using Jalnora.SELDAZO.Common.Helpers;
using System.IO;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZO.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InTabularLayout, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InTabularLayout, "TextBlock_Attributes_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.WebFormInit, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.WebFormAttribute, "{InternalName}_SDT", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.InTabularLayout, "{InternalName}", true)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        /// <summary>
        /// Lists the child node types the designer accepts under this section. SDT field nodes are
        /// allowed only when this node is based on an SDT, or when its grandparent is a
        /// FreeStyleGridNode with a GridSDT.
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

            // Only an SDT-based section may nest another AttributesNode. A grandparent free-style
            // grid with an SDT adds just SDTVariableNode, because the else-if never applies once
            // BasedOnSDT is set.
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
        /// Inside a grid or a multiple-selection node the caption is always "Summary", whatever the
        /// InternalName. Otherwise the name is used, or the base caption when the name is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                    return "Summary";
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }

		/// <summary>
		/// Each enumeration yields new instances of the eight commands offered for this node, so no
		/// command state is shared between calls.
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

        #region Properties

        /// <summary>
        /// An empty Title is the default. IsVisibleProperty and GetDefaultValue check it to decide
        /// whether IconImage, Collapsible and StartCollapsed are shown and which default
        /// SectionClass is used.
        /// </summary>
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
                SetPropertyValue("Title", value);
            }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the classic WebFormGenerator is active and Title
        /// is non-empty.
        /// </summary>
        [Description("Icon")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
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

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        public bool Collapsible
        {
            get
            {
                return GetPropertyValue<bool>("Collapsible");
            }
            set
            {
                SetPropertyValue("Collapsible", value);
            }
        }

        /// <summary>
        /// Shown only when the classic generator is active, Title is non-empty and Collapsible is
        /// true.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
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

        /// <summary>
        /// Read-only in the property grid. When non-empty, it names the layout definition slot this
        /// section fills, and every layout transformation method looks up that slot by this name.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Restricted to "Left" or "Top". Its default comes from the designer settings, or from the
        /// layout slot when LayoutSlotName is set.
        /// </summary>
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
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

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
                SetPropertyValue("Align", value);
            }
        }

        /// <summary>
        /// Read through GetClassType rather than GetPropertyValue. Its default depends on whether
        /// Title is empty.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType SectionClass
        {
            get
            {
                return GetClassType(this, "SectionClass");
            }
            set
            {
                SetPropertyValue("SectionClass", value);
            }
        }

        /// <summary>
        /// Setting this reference changes the accepted child types, adds the SDT variable in
        /// GetVariables and enables the load-SDT stub.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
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
        /// An empty level means the node reads the SDT's root. Both GenerateLoadSDTHelperCode and
        /// GetLevelSDT treat a non-empty level as a nested collection taken from a parent SDT node.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get
            {
                return GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set
            {
                SetPropertyValue("BasedOnSDTLevel", value);
            }
        }

		/// <summary>
		/// Resolves the reference against the current model. Yields null when BasedOnSDT is unset,
		/// and the as-cast also gives null if the object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				return this.BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
		}

        /// <summary>
        /// The default is computed by WebFormHelper from this node whenever it is asked for in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

		#endregion

		#region Property Resolvers

		/// <summary>
		/// Decides property-grid visibility per property. Several cases depend on which generator
		/// the root WebFormNode uses: SectionClass and ResponsiveSizes are classic-only, while
		/// Align is shown only for the layout generator.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // All three conditions must hold. For example, with the classic generator, a Title
                // "Info" and Collapsible false, StartCollapsed is hidden.
                case "StartCollapsed":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormGenerator)
                            return false;
                        if (string.IsNullOrEmpty(Title))
                            return false;
                        return Collapsible;
                    }
                case "SectionClass":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGenerator;
                    }
                case "ResponsiveSizes":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGenerator;
                    }
                case "Align":
                    {
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutGenerator;
                    }
                // Under a FreeStyleSectionNode these properties appear only once an SDT is already
                // assigned. Elsewhere they are always shown.
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
                    {
                        if (this.Parent is FreeStyleSectionNode)
                            return (this.BasedOnSDT != null);
                        return true;
                    }
                // Both are hidden under the layout generator, and under the classic generator they
                // are hidden until a Title is entered.
                case "IconImage":
                case "Collapsible":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGenerator)
                            return !string.IsNullOrEmpty(Title);
                        return false;
                    }
                // Any property not listed is always visible.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Supplies defaults for properties with a default-value resolver. It returns true only
        /// when a non-null value was produced. Any property name without a case throws, so adding a
        /// resolver attribute to another property requires a new case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    {
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                // Without a layout slot, the designer-wide setting applies. Inside a slot, the
                // layout definition's own default wins.
                case "DescriptionsLayout":
                    {
                        if (string.IsNullOrEmpty(this.LayoutSlotName))
                        {
                            settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                            value = settings.DescriptionsLayout;
                        }
                        else
                            value = this.GetDescriptionsLayoutFromLayoutObject();
                        break;
                    }
                // Chooses between two configured class names: a section without a title gets
                // AttributesSectionWithoutTitleDefaultClass, and one with a title gets
                // AttributesSectionWithTitleDefaultClass.
                case "SectionClass":
                    {
                        if (string.IsNullOrEmpty(Title))
                            value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
                        else
                            value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);

                        break;
                    }
                // Summary sections inside grids or multiple-selection nodes default to right
                // alignment. All other sections default to left.
                case "Align":
                    {
                        if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                            value = AlignEnum.Right;
                        else
                            value = AlignEnum.Left;

                        break;
                    }
                default:
                    {
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                    }
            }

            return value != null;
        }

        #endregion

        #region [IDescriptionsLayout] Methods

        /// <summary>
        /// Climbs to the nearest LayoutContentNode ancestor and takes the first attributes slot of
        /// its layout definition whose InternalName equals LayoutSlotName, returning that slot's
        /// DefaultDescriptionsLayout. If no slot matches, the result falls back to "Top".
        /// </summary>
        private string GetDescriptionsLayoutFromLayoutObject()
        {           
            LayoutDefinitionAttributesNode atts = base.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)  //When layout type was Fluid. FOR UPGRADE ISSUES.
                return "Top";

            return atts.DefaultDescriptionsLayout;
        }

        #endregion

        #region [IGetRowsCells] Methods

        /// <summary>
        /// Delegates the row and cell matrix entirely to WebFormHelper, passing this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        #region [IWebFormGenerator | IAbstractWebFormGenerator] Methods

        /// <summary>
        /// Builds the classic markup: one outer table with an optional title row, followed by a
        /// single row holding the generated children.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> tableProperties = new Dictionary<string, object>();

            // Left alignment adds no attribute, so the table keeps its default alignment. Only
            // Center and Right emit an "align" property.
            if (this.Align == AlignEnum.Center)
                tableProperties.Add("align", "center");
            else if (this.Align == AlignEnum.Right)
                tableProperties.Add("align", "right");
            sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));
            // Title
            if (!string.IsNullOrEmpty(this.Title))
            {
                sb.Append("<TR><TD>");
                // The title uses the control name declared by the TitleTextblock ControlDef and
                // the fixed class TextBlock_Subtitle.
                string html = WebForm.TextBlock(base.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
                sb.Append(html);
                sb.Append("</TD></TR>");
            }
            // Sub Cells
            sb.Append("<TR><TD>");
            // The helper appends the children's markup directly into the same builder, passed by
            // ref, between the opening and closing cell tags written around it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        #endregion

        #region [IAbstractWebFormGenerator] Methods
        /// <summary>
        /// Wraps the responsive content between the card component's start and end fragments, so
        /// the three appends must stay in this order.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			this.GetAttributesComponentContentWebForm(webFormPart, sb);
                
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Registers the container table's control name in the root node's NonDeletableTables
        /// before generating, then emits the responsive content using this node's ResponsiveSizes.
        /// Both GetAbstractWebForm and ApplyTransformation call this method, and each call adds the
        /// name again.
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            string control = (string)base.GetControlNameFromId("AttributesContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(control);
            WebFormHelper.GenerateResponsiveAttributesInFormSection(control, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

        }

        #region [IControl Methods] 

        /// <summary>
        /// Returns the control name produced from the ResponsiveTable_ContainerNode ControlDef,
        /// whose template is just "{InternalName}".
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)base.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion


        #region [IDynamicLayoutContentNode Methods]

        /// <summary>
        /// Builds a responsive table with one row and one cell containing the section content. It
        /// parses that as XML and keeps only the root element's inner XML, which drops the outer
        /// table wrapper. That fragment then replaces the content of every node matched by the
        /// slot's search expression, and each target is renamed to this node's container control.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.ControlResponsiveTable_ContainerNode(), null));
           
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());
            GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
            sb.Append(WebLayout.EndTableCell());
            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            // LoadXml throws if the generated markup is not well-formed XML, so every helper
            // writing into sb must produce balanced tags.
            XmlDocument document = new XmlDocument();
            document.LoadXml(sb.ToString());
            string html = document.DocumentElement.InnerXml;

            // Searches only the direct children of layoutNode, unlike
            // GetDescriptionsLayoutFromLayoutObject. LayoutSlotName must match one of them, or
            // atts is null and the next line fails.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            XmlNodeList nl = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
            foreach (XmlNode node in nl)
            {
                WebLayoutHelper.SetProperty(node, "controlName", (string)this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = html;
            }
        }

        /// <summary>
        /// Same injection as ApplyTransformation, but for the HTML form. It uses the classic
        /// GetWebForm table and the slot's HTML search expression, and it sets the "id" attribute
        /// instead of "controlName".
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            XmlNodeList nl = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
            XmlDocument document = new XmlDocument();
            document.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string html = document.DocumentElement.InnerXml;

            foreach (XmlNode node in nl)
            {
                WebLayoutHelper.SetProperty(node, "id", (string)this.ControlResponsiveTable_ContainerNode());
                node.InnerXml = html;
            }
        }

        /// <summary>
        /// Maps the slot's "Action" control name to this node's container control name. The indexer
        /// overwrites any earlier mapping for the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #endregion


        #region [IGetVariables] Methods

        /// <summary>
        /// Yields one variable only when BasedOnSDT is set, typed as that SDT and tied to the
        /// SDTVariable definition. Otherwise nothing is yielded.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varsPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT)); 

                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
        }
        #endregion

        #region [IMethodsGenerator] Methods

        /// <summary>
        /// Produces the body of the user SDT load method only for a section bound to the SDT root.
        /// It returns null when no SDT is set or when a level is chosen, because a nested level is
        /// loaded through its parent SDT node.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
            if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return null;
            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        /// <summary>
        /// No parameters are generated for the declared methods.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Parameters the user added to generated methods are not preserved.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Delegates to the card component helper, which receives both this node and its designer
        /// part.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        /// <summary>
        /// Resolves the variable name from the SDTVariable definition, whose template is
        /// "{InternalName}_SDT".
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }
        /// <summary>
        /// Returns the SDT expression that this node's fields read from. A root-bound section
        /// returns its own variable. Otherwise the lookup goes up to the nearest SDT parent: a grid
        /// answers with its main SDT, and another AttributesNode recurses. For example, a level
        /// section inside a root-bound section named "Customer" gets the outer section's SDT
        /// variable name.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }
            BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
            if (parent is BaseGridNode)
            {
                return (string)(parent as BaseGridNode).GetMainSDT();
            }
            if (parent is AttributesNode)
            {   
                return (string)(parent as AttributesNode).GetLevelSDT();
            }
            else
            {
                // Any other parent, including none, is a configuration error, reported with this
                // node's name and the SDT element it points to.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

		/// <summary>
		/// The help page depends only on whether the direct parent is a grid.
		/// </summary>
		public override int GetHelpPageId()
		{
			BaseDesignerNode node = this.Parent;

			if (node is BaseGridNode)
				return 20003;

			return 19925;
		}

        /// <summary>
        /// Adds one child per candidate, in list order, and an empty list adds nothing. SDT-based
        /// sections get SDT field nodes named after each attribute. Otherwise, useAttributes picks
        /// AttributeNode references over VariableNode copies. Every child starts with visibility
        /// taken from VisibleDefault.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT != null)
                {
                    SDTVariableNode sdt = new SDTVariableNode(this, this.FormDesignerPart);
                    sdt.Field = att.Name;
                    sdt.Visible = att.VisibleDefault;
                    this.AddNewChild(sdt);
                }
                else if (useAttributes)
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
        }
    }
}
