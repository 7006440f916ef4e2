/*
 * Defines a designer node for a form section that holds attributes, variables and other child
 * nodes, and turns that section into generated form markup, variables and event code. Its
 * properties are kept through GetPropertyValue/SetPropertyValue. Their visibility and defaults are
 * resolved from the root WebFormNode's generator, from the parent node and from designer settings.
 * GetWebForm builds a classic HTML table and GetAbstractWebForm builds a responsive card layout.
 * The layout transformation methods parse that markup as XML and splice it into the layout slot
 * named by LayoutSlotName. When BasedOnSDT is set, the node declares an SDT collection variable
 * and accepts SDT child nodes, and the inference method fills children from candidate attributes
 * accordingly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.UI.Framework.Extensions;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Editor;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Extensions;
using Jalnora.Genexus.Common.Extensions;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // The ControlDef, VariableDef and MethodDef attributes declare the ids that the Control*,
    // Event* and BasedOnSDTVariableName helpers below pass to GetControlNameFromId,
    // GetEventNameFromId and GetVariableNameFromId. Every name pattern embeds {InternalName}.
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
                                                InternalNameVisible = true, InternalNameDescription = "Name",
                                                CaptionProperties = "Title")]
    [ControlDefAttribute("TitleContainerTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
    [ControlDefAttribute("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "AttributesContainerTable_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode",ControlType_Enum.Table,ControlVisibilityType_Enum.Visible,"ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDefAttribute("TitleTextblock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDefAttribute("TitleCell", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "TitleCell_Attributes_{InternalName}", true)]

    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
    [ControlDefAttribute("CollapsibleImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
    [ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDefAttribute("Icon", ControlType_Enum.Literal, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
    public partial class AttributesNode : BaseDesignerNode, IWebFormGenerator,IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty,IDescriptionsLayout,IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
    {
        // Builds the allowed child types lazily. The fixed list is always yielded. SDTVariableNode
        // and nested AttributesNode are added only when this section is based on an SDT. Without
        // its own SDT, SDTVariableNode is still allowed inside a free style grid that has GridSDT
        // set.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof (GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof(LineSeparatorNode);
			yield return typeof (ActionNode);
			yield return typeof (ComboNode);
			yield return typeof (TextBlockNode);
			yield return typeof (FreeStyleGridNode);
			yield return typeof (GridNode);
			yield return typeof (LayoutGridNode);
			yield return typeof (LayoutContentNode);
			yield return typeof (WebComponentNode);
			yield return typeof (ActionsNode);
			yield return typeof (EmbeddedPageNode);
			yield return typeof (ImageNode);
			yield return typeof (MultipleSelectionNode);
			yield return typeof (UserRegionNode);
			yield return typeof (QueryViewerNode);

			if (BasedOnSDT != null)
			{
				yield return typeof (SDTVariableNode);
				yield return typeof (AttributesNode);
			}
			else
			{
				// Looks at the grandparent. If the parent is not a BaseDesignerNode, the
				// null-conditional gives null and no SDT child type is added.
				FreeStyleGridNode parentGrid = (Parent as BaseDesignerNode)?.Parent as FreeStyleGridNode;
				if (parentGrid != null && parentGrid.GridSDT != null)
					yield return typeof (SDTVariableNode);
			}
        }

		// Inside a grid or a multiple selection node the section is shown as "Summary" instead of
		// the base caption.
		public override string InternalCaption
		{
			get
			{
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					return "Summary";

				return base.InternalCaption;
			}
		}

		// Yields eight fresh command instances on each enumeration, covering grids, attribute
		// sections, an SDT and multiple selection.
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

        // An empty Title hides the icon and collapse options in IsVisibleProperty and selects the
        // without-title class in GetDefaultValue.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [BaseDesignerNodeVisibleResolver("Title")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // The resolver key names both Title and Collapsible, the two values IsVisibleProperty
        // reads for StartCollapsed.
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Read-only in the property grid. When set, it names the layout slot used for the
        // DescriptionsLayout default and for locating the slot in the transformation methods.
        [DefaultValue("")]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Allowed values are Left and Top. The default is resolved again when the parent changes,
        // through GetDefaultValue.
        [NodePropertyDefinition(Values="{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public String DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]		
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		// The getter goes through GetClassType rather than a plain property read. The default
		// depends on Title, because a section with a title and one without use different settings
		// classes.
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

		[Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		// Resolves the reference against the model. The result is null when BasedOnSDT is unset or
		// the referenced object is not an SDT.
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT; }
		}

		// An empty level means this node owns a top-level SDT variable. GetLevelSDT and
		// GenerateLoadSDTHelperCode both branch on that.
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		#region Properties

        // Visibility depends mostly on which generator the root WebFormNode uses. The root element
        // must be a WebFormNode for these cases, or the cast yields null before the generator is
        // read.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				// Icon and collapse options appear only for the DynamicPanel generator and only
				// when a Title exists. StartCollapsed additionally requires Collapsible to be
				// true.
				case "IconImage":
				case "Collapsible":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicPanel && !string.IsNullOrEmpty(Title);
				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Deprecated;
				case "StartCollapsed":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicPanel) && ! string.IsNullOrEmpty(Title) && Collapsible;

				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicPanel;

				case "SectionClass":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DynamicPanel;

				// Inside a FreeStyleSectionNode the SDT properties are hidden, unless BasedOnSDT
				// is already set, so an existing value stays visible.
				case "BasedOnSDT":
					return !(this.Parent is FreeStyleSectionNode) || BasedOnSDT != null;

				case "BasedOnSDTLevel":
					return !(this.Parent is FreeStyleSectionNode) || BasedOnSDT != null;

				default:
					return true;
			}
        }

        // Returns true only when a non-null value was produced. Any property without a case throws
        // a WebPanelDesignerException naming the property and the node path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			switch (propertyName)
			{
				// Sections under a grid or multiple selection default to Right alignment, and any
				// other parent gives Left.
				case "Align":
					if (Parent is BaseGridNode)
						value = AlignEnum.Right;
					else if (Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// Without a layout slot the default comes from designer settings. With a slot
					// it comes from the matching layout definition, which falls back to "Top".
					if (string.IsNullOrEmpty(LayoutSlotName))
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "SectionClass":
					// For example, Title "Customer" picks AttributesSectionWithTitleDefaultClass,
					// while an empty Title picks AttributesSectionWithoutTitleDefaultClass.
					if (!string.IsNullOrEmpty(Title))
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = new ClassType(FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
					}
					else
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = new ClassType(FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
					}
					break;

			case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

            return (value != null);
        }

		// A layout attributes definition matches this node when its InternalName equals this
		// node's LayoutSlotName.
		private bool CheckLayoutSlot(LayoutDefinitionAttributesNode atts)
		{
			return (atts.InternalName == this.LayoutSlotName);
		}

		// Searches the layout definition elements of the LayoutContentNode returned by GetParent
		// for the attributes slot this node sits in. It returns "Top" when no slot matches.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layoutAtts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>(). //I retrieve the layout attributes of the node and check which one points to the slot I am in.
																									FirstOrDefault(atts => CheckLayoutSlot(atts));
			if (layoutAtts == null)
				return "Top";

			return layoutAtts.DefaultDescriptionsLayout;
		}
		#endregion
        #region WebForm Generation

		// Delegates the row and cell structure of this section to WebFormHelper.
		public string[][] GetRowsCells()
		{
            return WebFormHelper.GetRowsCells(this);
		}

		// Builds a one-column table for the classic generator. Left alignment adds no align
		// attribute, Right and Center add align="right" or align="center". For example, Title
		// "Customer" with Align Center yields a centered table with a title row, then a row
		// holding the attributes.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();

            Dictionary<String,object> tableAttributes = new Dictionary<string, object>();
            if (Align == AlignEnum.Right)
            {
                tableAttributes.Add("align","right");
            }
            else if (Align == AlignEnum.Center)
            {
                tableAttributes.Add("align","center");
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, tableAttributes: tableAttributes));

			// The title row with a TextBlock_Subtitle text block is emitted only when Title is not
			// empty.
			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title));
				sb.Append("</TD></TR>");
			}

            sb.Append("<TR><TD>");
            // The helper appends the child attributes directly into this StringBuilder, between
            // the opening and closing cell tags written around it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb,webFormPart);

            sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
        }

		// Builds the responsive markup between the card start and end written by
		// CardComponentGeneratorHelper. The content is a responsive table that uses
		// ResponsiveSizes and the LanviRaTable_TabularContentContainer class.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			// Add here the content
			string controlName = this.ControlAttributesContainerTable();

			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer",
			                                                        this.ResponsiveSizes, this, ref sb, webFormPart);

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		// Each Control* method returns the generated name for the ControlDef id it passes, which
		// the generators and transformations use to reference that control.
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		//Title Cell (General Cell with the Titles).
		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		//Title Container Table (Not Used for Now).
		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}

		//Title TextBlock (Grid Title Text).
		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}

		// Returns the generated event name for the ToggleSubroutine method definition declared on
		// the class.
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// The open and collapsed images and the theme classes below are read from designer
		// settings on every call, not stored on the node.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		// Uses the text form of SectionClass as the card's theme class.
		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

        #region IWebLayoutGenerator Members

        // The abstract markup must be well-formed XML with one root, or LoadXml throws. Only the
        // root's inner XML is kept, so the wrapper element is dropped when spliced in.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            //Here we need to Transform the Xml of the Layout(Landmarks) into the Xml of this node(Attributes), using the "Transformation" defined in the Layout UIElements -> Attributes.
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            var auxNodeXml = xd.DocumentElement.InnerXml;
            // LayoutSlotName must match a child of layoutNode that is a
            // LayoutDefinitionAttributesNode. Otherwise the cast throws, or atts is null and
            // reading its XPath fails.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            string sourceXPathSearchExpression = atts.AttributesTableXpathSearchExpression;
            // Every node the slot's XPath selects gets this node's container name as controlName,
            // then has its content replaced with the section's markup.
            foreach (XmlNode node in xml.SelectNodes(sourceXPathSearchExpression))
            {
                //We do the basic replacement of controlName on the first table
                WebLayoutHelper.SetProperty(node, "controlName", this.ControlResponsiveTable_ContainerNode());
                //After that, we replace the content of the target layout with the content of the web form
                node.InnerXml = auxNodeXml;
            }
        }

        // Mirrors ApplyTransformation for the classic HTML output. It uses GetWebForm, the slot's
        // HTML XPath and the id attribute instead of controlName.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            //Here we need to Transform the Xml of the Layout(Landmarks) into the Xml of the Generated HTML Form, using the "Transformation" defined in the Layout UIElements -> Attributes.
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            var auxNodeXml = xd.DocumentElement.InnerXml;
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            string sourceXPathSearchExpression = atts.AttributesTableHTMLXpathSearchExpression;
            foreach (XmlNode node in htmlForm.SelectNodes(sourceXPathSearchExpression))
            {
				WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = auxNodeXml;
            }
        }
		// Maps the slot's "Action" control name to this node's responsive container name. The
		// indexer overwrites any earlier entry with the same key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);            
            controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }
        #endregion
        #endregion

        #region IVariablesGenerator Members

		// Yields at most one variable, a collection of the referenced SDT registered under the
		// SDTVariable id. Nothing is yielded when BasedOnSDT is null.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
		{
			Jalnora.Genexus.Common.Variable var;

			if (BasedOnSDT != null)
			{
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.COLLECTION));

				yield return new FormVariable(var, "SDTVariable");
			}
		}

		// Produces a placeholder comment line naming the SDT variable only for a node with its own
		// top-level SDT. In every other case it returns null.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}
		#endregion
		#region IMethodsGenerator Members

		// The generated methods take no parameters, and user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// The toggle subroutine, the initialization code and the click events are all produced by
		// CardComponentGeneratorHelper from this node and its designer part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// One implementation serves both the image click and the title click, so both events get
		// the same generated code.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		#endregion

		#region Helper Methods and Constants
        // Returns the generated name of the variable declared with the SDTVariable id.
        internal string BasedOnSDTVariableName()
        {
			return GetVariableNameFromId("SDTVariable");
		}


		// Finds the SDT expression this section reads from. A node with its own SDT and no level
		// returns its own variable. Otherwise it asks the nearest SDT parent: a grid returns its
		// main SDT, and an attributes node recurses the same way. The recursion stops at a grid or
		// at a section owning a top-level SDT, and any other parent throws.
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

			if (node is BaseGridNode)
				return (node as BaseGridNode).GetMainSDT();

			if (node is AttributesNode)
				return (node as AttributesNode).GetLevelSDT();

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
		}
		#endregion
		#region Help Integration

		// Sections under a grid point to a different help page than sections anywhere else.
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
			{
				return 20003;
			}
			else
			{
				return 19925;
			}
		}
		#endregion

		#region Inference
		// Adds one child per candidate, in list order; an empty list adds nothing. Each child
		// copies the candidate's VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach(AbstractAttribute candidateAttribute in candidateAttributes)
			{
				// Without an SDT, useAttributes chooses between an AttributeNode referencing the
				// attribute's key and a VariableNode based on the same definition. With an SDT,
				// useAttributes is ignored and an SDTVariableNode is created with Field set to the
				// candidate's name.
				if (BasedOnSDT == null)
				{
				   //Attribute based attribute/variable node.						
						if(useAttributes)
						{
							AttributeNode attNode = new AttributeNode(this, base.FormDesignerPart);
							attNode.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);   
							attNode.Visible = candidateAttribute.VisibleDefault;   
							base.AddNewChild(attNode);   
						}
						else
						{                     
							VariableNode variableNode = new VariableNode(this, base.FormDesignerPart);
							variableNode.BasedOn = candidateAttribute.BasedOn;    
							variableNode.Visible = candidateAttribute.VisibleDefault;    
							base.AddNewChild(variableNode);   
						}
				}
				else
				{
				   //SDT based variable node.            
						SDTVariableNode sdtVariableNode = new SDTVariableNode(this, base.FormDesignerPart);
						sdtVariableNode.Field = candidateAttribute.Name;
						sdtVariableNode.Visible = candidateAttribute.VisibleDefault;      
						base.AddNewChild(sdtVariableNode);   
				}
			}

		}
		#endregion
	}
}
