/*
 * Models one attributes section of a web panel designer as a node in its tree, holding its
 * settings in the node's property bag. GetSupportChildsTypes, IsVisibleProperty and
 * GetDefaultValue tell the designer which children and properties it offers, and these can depend
 * on the parent, on the form's generator and on whether an SDT is set. GetWebForm builds the
 * standard form table and GetAbstractWebForm builds the card-style responsive form. When
 * LayoutSlotName names a slot of a layout definition, the ApplyTransformation methods put that
 * output into the layout XML and AddControlsToTransformationMap renames the slot's control.
 * GetVariables, the Generate methods and GetLevelSDT supply the SDT variable and the code snippets
 * tied to the method and variable definitions declared on the class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.UDMControlDefinition;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Reorg;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.Collections;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The id strings that the methods below pass to GetControlNameFromId, GetEventNameFromId and
	// GetVariableNameFromId are the first arguments of these definitions, so renaming an id here
	// means changing those calls too. Each template builds its name from {InternalName}; for
	// example, TitleCell uses TitleCell_Attributes_{InternalName}.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[ControlDef("TitleTextblock", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.ContainerNode, ControlVisibilityType_Enum.PublicName, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ContainerNode, ControlVisibilityType_Enum.PublicName, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "TextBlock_Attributes_{InternalName}.Click", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDef("Icon", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.ControlNode, ControlVisibilityType_Enum.PublicName, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
        // Being an iterator, the list is rebuilt on every enumeration, so the SDT-dependent
        // entries follow the current BasedOnSDT value and the current parents.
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

			// A section bound to an SDT can hold SDT field nodes and nested attributes sections,
			// which then resolve their SDT through GetLevelSDT.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
			{
				// With no SDT of its own, SDT fields are still allowed when the grandparent is a
				// free-style grid that has a GridSDT.
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Inside a grid or a multiple selection node, the section is captioned "Summary"
				// instead of using the base caption.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
				{
					return "Summary";
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		// These are the add commands the designer offers on this node. Grids, attribute sets and
		// SDTs can each come from a transaction, a data provider or an SDT.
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

		// An empty Title hides IconImage, Collapsible and StartCollapsed (see IsVisibleProperty).
		// It also picks which default SectionClass applies and whether GetWebForm emits a title
		// row.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[System.ComponentModel.Description("Icon")]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// The resolver lists both Title and Collapsible, so visibility is rechecked when either
		// changes. IsVisibleProperty requires a non-empty Title and Collapsible set to true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Title:Collapsible")]
		[System.ComponentModel.DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// When not empty, this value is matched against the InternalName of the layout
		// definition's attributes slots, in GetDescriptionsLayoutFromLayoutObject and in the
		// transformation methods.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Only Left or Top are offered. The default is recomputed when the parent changes, through
		// the "DescriptionsLayout" case of GetDefaultValue.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		// The default is re-resolved when Title changes, because GetDefaultValue picks the
		// with-title or without-title class from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]		
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("SDT")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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

		// Resolves the reference against the designer's model. It gives null when BasedOnSDT is
		// unset or the referenced object is not an SDT.
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;				
			}
		}

		// An empty level means the section works on the whole SDT through its own variable, as
		// GetLevelSDT and GenerateLoadSDTHelperCode both check.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("SDT")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

        // Visibility depends on the root form's generator. Card options (icon, collapsing, class,
        // responsive sizes) appear only under GeneXusAbstract, and Align appears only under
        // GeneXusStandard. For example, under GeneXusAbstract with Title "Customer" and
        // Collapsible false, IconImage is shown but StartCollapsed is hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				case "IconImage":
				case "Collapsible":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusAbstract && !string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusAbstract && !string.IsNullOrEmpty(Title) && Collapsible;
				case "SectionClass":
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusAbstract;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Inside a free-style section, the SDT properties appear only once an SDT has
					// been set.
					if (Parent is FreeStyleSectionNode)
						return BasedOnSDT != null;
					else
						return true;
				case "Align":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusStandard;
				default:
					return true;
			}
        }

        // Returns true only when a non-null default was produced. A resolver result of null for
        // ResponsiveSizes therefore reports no default. Any property name not handled here throws
        // a WebPanelDesignerException that names the property and this node's path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Summary sections inside grids or multiple selection default to right
					// alignment. Every other placement defaults to left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				case "DescriptionsLayout":
					// With no layout slot, the designer-wide setting applies. Otherwise the slot's
					// own default comes from the layout definition.
					value = string.IsNullOrEmpty(LayoutSlotName) ? this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout : GetDescriptionsLayoutFromLayoutObject();
					break;
				case "SectionClass":
					// For example, a Title of "Orders" selects
					// AttributesSectionWithTitleDefaultClass, while an empty Title selects
					// AttributesSectionWithoutTitleDefaultClass.
					value = new ClassType((KBModel)this.FormDesignerPart.Model, string.IsNullOrEmpty(this.Title) ? this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass : this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Walks up to the enclosing LayoutContentNode, takes its layout definition elements
			// and picks the first attributes slot whose InternalName equals LayoutSlotName.
			LayoutDefinitionAttributesNode atts = ((BaseDesignerNode)this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutNodes.LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == this.LayoutSlotName);

			// When no slot matches, descriptions fall back to "Top".
			return atts == null ? "Top" : atts.DefaultDescriptionsLayout;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds the standard-generator HTML as one outer table. The table has an optional title
		// row and one row whose content comes from WebFormHelper.GenerateAttributesInFormSection.
		// For example, Align Right with Title "Data" yields a table with align="right", a subtitle
		// text block row and the content row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Left alignment adds no align attribute, so the table keeps its default alignment.
			if (Align == AlignEnum.Center)
			{
				properties.Add("align", "center");
			}
			else if (Align == AlignEnum.Right)
			{
				properties.Add("align", "right");
			}
			sb.Append(WebForm.BeginTable("", "", null, null, properties));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				sb.Append(WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

        // Builds the card-style form. The card helper writes the opening and closing markup, and
        // the helper in between lays out the children in a responsive table sized by
        // ResponsiveSizes.
        public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			
			// The container table's name is added to the root form's NonDeletableTables before the
			// content that uses it is generated, and this happens on every call.
			string containerTable = this.GetControlNameFromId("AttributesContainerTable");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);
			
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		// Each Control accessor returns the generated name of the control definition with the same
		// id, so callers need not repeat the id strings.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleCell()
		{
			return this.GetControlNameFromId("TitleCell");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleContainerTable()
		{
			return this.GetControlNameFromId("TitleContainerTable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlIcon()
		{
			return this.GetControlNameFromId("Icon");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleTextBlock()
		{
			return this.GetControlNameFromId("TitleTextblock");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlCollapsibleImageContainer()
		{
			return this.GetControlNameFromId("CollapsibleImageContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlCollapsibleImage()
		{
			return this.GetControlNameFromId("CollapsibleImage");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlAttributesContainerTable()
		{
			return this.GetControlNameFromId("AttributesContainerTable");
		}

		// Returns the event name of the ToggleSubroutine method definition, whose template is
		// 'ToggleCollapsibleSection({InternalName})'.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}

		// This getter and the three below read values from the designer's WebPanelDesignerSettings
		// rather than from this node.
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

		// Because the SectionClass getter falls back to the Title-based default, the class is
		// available even when never set.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		// Renders the abstract form, parses it as XML and keeps the inner XML of its root element.
		// LoadXml throws if the rendered markup is not a single well-formed element.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlCode;
			XmlDocument source = new XmlDocument();
			source.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
			htmlCode = source.DocumentElement.InnerXml;

			// The slot is found by LayoutSlotName. Every node its attributes XPath selects is
			// renamed to this node's responsive table and gets the rendered content in place of
			// its children.
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (System.Xml.XmlNode node in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
			{
				node.SetProperty("controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = htmlCode;
			}
		}

		// Does the same as ApplyTransformation for the HTML form: it renders through GetWebForm,
		// uses the slot's HTML XPath and sets "id" instead of "controlName".
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlCode;
			XmlDocument source = new XmlDocument();
			source.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
			htmlCode = source.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (System.Xml.XmlNode node in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
			{
				node.SetProperty("id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = htmlCode;
			}
		}

        // Maps the slot's "Action" control name to this node's responsive table name. References
        // to the slot's control in the layout then point to this section. The indexer overwrites
        // any earlier mapping for the same key.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			// Control node
			string controlNodeKey = atts.GetControlNameFromId("Action");
			string controlNodeValue = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
			controlNameMap[controlNodeKey] = controlNodeValue;
		}

        // Yields one variable, typed as the referenced SDT and bound to the SDTVariable
        // definition, when BasedOnSDT is set, whatever the level. It yields nothing otherwise.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
			AttributesNode atts = this;
			if (atts.BasedOnSDT != null)
			{
				Variable v = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = atts.BasedOnSDT.GetKBObject(atts.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));
				yield return new FormVariable(v, "SDTVariable");
			}
        }
        
        // Only a section bound directly to a whole SDT gets the load subroutine body, which is one
        // comment line naming its SDT variable. Returning null leaves the subroutine without
        // generated code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
        public string GenerateLoadSDTHelperCode()
        {
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
                return null;

            return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
        }

        // Generated methods take no parameters from this node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters the user has written on these methods are not kept.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The toggle logic for a collapsible card is shared with other card components through
        // CardComponentGeneratorHelper.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
        public string GenerateToggleSubroutineCode()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
        }

        // One body serves both the title text block click and the collapsible image click, so both
        // toggle the section the same way.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("TitleClick")]
        [BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
        public string GenerateTitleClickEvent()
        {
            return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        // Returns the name of the SDT variable that this section's fields belong to. A section
        // bound directly to an SDT uses its own variable. Otherwise the SDT parent is asked: a
        // grid answers with GetMainSDT and another attributes section recurses. For example, a
        // nested section with level "Lines" under a section based on an SDT with no level gets the
        // outer section's variable.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();

            BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

            if (node is BaseGridNode)
                return ((BaseGridNode)node).GetMainSDT();
            else if (node is AttributesNode)
                return ((AttributesNode)node).GetLevelSDT();

            // Any other kind of parent, or none, is reported with this node's InternalName and the
            // SDT element name built from BasedOnSdtObject and BasedOnSDTLevel.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        public override int GetHelpPageId()
        {
			// A section under a grid points to a different help page than a standalone section.
			if (this.Parent is BaseGridNode)
                return 20003;
            else
                return 19925;
        }

        // Adds one child per candidate, in list order, copying each candidate's VisibleDefault; an
        // empty list adds nothing. With an SDT set, each child is an SDTVariableNode named after
        // the candidate's field. Otherwise useAttributes chooses between an AttributeNode that
        // references the candidate's BasedOn key and a VariableNode based on it.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute candidate in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode attr = new AttributeNode(this, base.FormDesignerPart);
                        attr.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(candidate.BasedOn.ObjKey);
                        attr.Visible = candidate.VisibleDefault;
                        base.AddNewChild(attr);
                    }
                    else
                    {
                        VariableNode var = new VariableNode(this, base.FormDesignerPart);
                        var.BasedOn = candidate.BasedOn;
                        var.Visible = candidate.VisibleDefault;
                        base.AddNewChild(var);
                    }
                }
                else
                {
                    SDTVariableNode var = new SDTVariableNode(this, base.FormDesignerPart);
                    var.Field = candidate.Name;
                    var.Visible = candidate.VisibleDefault;
                    base.AddNewChild(var);
                }
            }
        }
    }
}
