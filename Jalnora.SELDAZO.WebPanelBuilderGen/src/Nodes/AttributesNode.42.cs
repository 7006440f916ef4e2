/*
 * Models an attributes section of a web panel in the designer: the node that holds attributes,
 * variables, grids and other form items, optionally bound to an SDT. The class-level definitions
 * declare the controls, events, subroutines and hidden variable the section contributes. The
 * members below resolve those names, decide which properties are visible and what their defaults
 * are, and render the section. Rendering produces either classic HTML table markup or the abstract
 * responsive form. When LayoutSlotName is set, the ApplyTransformation methods copy that rendered
 * markup into the matching slot of a layout definition. The SDT members generate the section's
 * variable and locate the variable that holds its data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// Each ControlDef, MethodDef and VariableDef registers an id as its first argument, and the
	// Control*, Event* and BasedOnSDTVariableName methods below resolve names through those ids.
	// The name patterns carry an {InternalName} token.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties = "Title")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.CSSClassAssigned, "Icon_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.CSSClassAssigned, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.CSSClassAssigned, "AttributesContainerTable_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.HiddenPart, "{InternalName}_SDT", true)]
	
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Id of the layout definition's main container control; AddControlsToTransformationMap
		// maps it onto this section's responsive container table.
		private const string ATTRIBTUE_MOBILE_MAIN_CONTAINER_MAP_KEY = "Action";
		#region SupportChildsTypes
		// The iterator is lazy, so BasedOnSDT and the parent chain are read when the caller
		// enumerates, not when the method is called. SDT fields are offered when this node has its
		// own SDT, or when the grandparent is a FreeStyleGridNode with a GridSDT. A nested
		// AttributesNode is only allowed under an SDT-based section.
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
			else if (this.Parent != null &&
				this.Parent.Parent is FreeStyleGridNode &&
				(this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// Only the grandparent is checked here, and nested attributes sections are not
				// offered in this branch, only SDT fields.
				yield return typeof(SDTVariableNode);
			}
		}
		#endregion

		#region InternalCaption
		public override string InternalCaption 
		{
			get 
			{
				// Inside a grid or multiple selection, the section shows as "Summary" instead of
				// the base caption.
				if (this.Parent is BaseGridNode ||
					this.Parent is MultipleSelectionNode)
					return "Summary";
				
				return base.InternalCaption;
			}
		}
		#endregion
		#region Commands

		// Designer commands offered on this node, returned in this fixed order.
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
		#endregion
		#region Properties

		#region Title
		// Title gates several other properties. An empty title hides IconImage, Collapsible and
		// StartCollapsed, and it switches the SectionClass default between the with-title and
		// without-title classes.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		#endregion
		#region IconImage
		// Shown only when the abstract generator is in use and Title is non-empty, as decided in
		// IsVisibleProperty.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}
		#endregion

		#region Collapsible
		[NodePropertyDefinition]
		[DefaultValue (false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}
		#endregion
		#region StartCollapsed
		// Visible only when Title is set and Collapsible is true, and only under the abstract
		// generator.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}
		#endregion
		#region CollapsibleSlot
		// A non-empty LayoutSlotName marks this section as filling a named slot of a layout
		// definition. That slot name is used to find the matching LayoutDefinitionAttributesNode
		// for the DescriptionsLayout default and for the transformation methods.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		#region DescriptionsLayout
		// Accepts Left or Top; its default is recomputed through GetDefaultValue when the parent
		// changes.
		[NodePropertyDefinition(Values="{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}
		#endregion
		#region Align
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		#endregion
		#region SectionClass
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
			// Read through GetClassType rather than GetPropertyValue; the default comes from
			// GetDefaultValue, which depends on whether Title is empty.
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}
		#endregion
		#region SDT

		#region BasedOnSDT
		[Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}
		#endregion

		#region BasedOnSdtObject
		// Resolves the BasedOnSDT reference against the current model. It yields null when no SDT
		// is set or when the referenced object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get{
				KBObjectReference basedOnSdt = BasedOnSDT;
				return (basedOnSdt == null) ? null : basedOnSdt.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}
		#endregion
		#region BasedOnSDTLevel
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}
		#endregion
		#endregion
		#region ResponsiveSizes
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#endregion

		#region IsVisibleProperty
		// Visibility depends on the web form generator read from the root element, which is cast
		// to WebFormNode. Properties not listed here are always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDTLevel":
				case "BasedOnSDT":
					// Inside a FreeStyleSectionNode, the SDT properties appear only once
					// BasedOnSDT is already set; everywhere else they are always shown.
					if (this.Parent is FreeStyleSectionNode)
						return this.BasedOnSDT != null;
					return true;
				case "Collapsible":
				case "IconImage":
					{
						WebFormGenerators_Enum generatorType = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
						// Example: under the abstract generator with Title "Customer", Collapsible
						// and IconImage are visible. With an empty Title, or under the HTML
						// generator, both are hidden.
						if (generatorType != WebFormGenerators_Enum.Abstract)
							return false;
						return !string.IsNullOrEmpty(this.Title);
					}
				case "StartCollapsed":
					{
						WebFormGenerators_Enum generatorType = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
						if (generatorType != WebFormGenerators_Enum.Abstract)
							return false;
						if (string.IsNullOrEmpty(this.Title))
							return false;
						// All three conditions must hold: abstract generator, non-empty Title and
						// Collapsible checked.
						return this.Collapsible;
					}
				case "Align":
					{
						WebFormGenerators_Enum generatorType = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
						// Align only affects the HTML table in GetWebForm, so it is shown only for
						// the HTML generator.
						return generatorType == WebFormGenerators_Enum.HTML;
					}
				case "SectionClass":
				case "ResponsiveSizes":
					{
						WebFormGenerators_Enum generatorType = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
						// Section class and responsive sizes only apply to the abstract,
						// responsive rendering.
						return generatorType == WebFormGenerators_Enum.Abstract;
					}
				default:
					return true;
			}
		}
		#endregion
		#region GetDefaultValue
		// Returns true only when a non-null default was produced into value. Any property name
		// without a case here is an error and throws WebPanelDesignerException.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				// responsiveness
				case "ResponsiveSizes":
					// The responsive default comes from WebFormHelper; a null result makes the
					// method return false.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;			
				
				case "DescriptionsLayout":
					// A free section takes the designer-wide setting. A section placed in a layout
					// slot takes the default declared by that slot in the layout definition.
					if (string.IsNullOrEmpty(this.LayoutSlotName))
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();						
						value = settings.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				
				case "SectionClass":			
					// Example: Title "" picks AttributesSectionWithoutTitleDefaultClass; Title
					// "Orders" picks AttributesSectionWithTitleDefaultClass. Both come from the
					// web panel designer settings.
					if (string.IsNullOrEmpty(this.Title))
						value = new ClassType(this.FormDesignerPart.Model as KBModel, (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass));
					else
						value = new ClassType(this.FormDesignerPart.Model as KBModel, (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass));
					break;

				case "Align":
					// Summary sections in grids and multiple selections default to right
					// alignment; all others default to left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					
					else
						value = AlignEnum.Left;
					break;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		// Climbs to the nearest LayoutContentNode ancestor and searches its layout definition's
		// attributes slots for one whose InternalName equals LayoutSlotName. If no slot matches,
		// it falls back to "Top".
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			var attributesLayout = ((LayoutContentNode) this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

			// defaul value
			return attributesLayout == null ? "Top" : attributesLayout.DefaultDescriptionsLayout;
		}
		#endregion
		#region GetRowsCells
		// Row and cell layout is computed entirely by WebFormHelper from this node.
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion
		#region GetWebForm
		// Builds one HTML table. Left alignment adds no align attribute; only Right and Center do.
		// Example: Align Right with Title "Customer" gives a table with align="right", a first row
		// holding a TextBlock_Subtitle text block, and a second row with the generated children.
		// With an empty Title, only the content row is emitted.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strBuilder = new StringBuilder();
			Dictionary<string, object> dictAttrs = new Dictionary<string, object>();

			if (this.Align == AlignEnum.Right)
				dictAttrs.Add("align", "right");
			else if (this.Align == AlignEnum.Center)
				dictAttrs.Add("align", "center");
				
			strBuilder.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, dictAttrs));
			if (!string.IsNullOrEmpty(Title)) 
			{
				strBuilder.Append("<TR><TD>");
					string title = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
					strBuilder.Append(title);
				strBuilder.Append("</TD></TR>");
			}
			strBuilder.Append("<TR><TD>");	
			WebFormHelper.GenerateAttributesInFormSection(this, ref strBuilder, webFormPart);
			strBuilder.Append("</TD></TR>");
			strBuilder.Append(WebForm.EndTable());	
			return strBuilder.ToString();
		}
		#endregion
		#region GetAbstractWebForm
		// Renders the abstract, responsive form between the card component's start and end markup.
		// The container table name is added to the root WebFormNode's NonDeletableTables before
		// the children are generated into that table, with the
		// "LanviRaTable_TabularContentContainer" class.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder febLayout = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(febLayout, this);

			string table = this.ControlAttributesContainerTable();
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(table);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(table, 
																	"LanviRaTable_TabularContentContainer",
																	this.ResponsiveSizes, 
																	this, 
																	ref febLayout, 
																	webFormPart);
			
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(febLayout);

			return febLayout.ToString();
		}
		#endregion

		#region Controls
		#region ControlResponsiveTable_ContainerNode
		// Each Control* method returns the concrete control name for one ControlDef id declared on
		// the class; generators use these to refer to the section's controls.
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region ControlTitleCell
		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}
		#endregion
		#region ControlTitleContainerTable
		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}
		#endregion
		#region ControlIcon
		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}
		#endregion
		#region ControlTitleTextBlock
		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}
		#endregion
		#region ControlCollapsibleImageContainer
		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}
		#endregion
		#region ControlCollapsibleImage
		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}
		#endregion
		#region ControlAttributesContainerTable
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}
		#endregion
		#endregion
		#region Events
		#region EventToggle
		// Resolves the subroutine name declared by the "ToggleSubroutine" MethodDef.
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}
		#endregion
		#endregion

		#region GetCollapsibleOpenImage
		// These getters read the web panel designer settings on every call, so changes to the
		// settings show up without touching the node.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}
		#endregion
		#region GetCollapsibleCollapsedImage
		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}
		#endregion
		#region GetIconThemeClass
		public string GetIconThemeClass()
		{
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}
		#endregion
		#region GetCollapsedContainerThemeClass
		public string GetCollapsedContainerThemeClass()
		{
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}
		#endregion
		#region GetComponentThemeClass
		// The theme class of the card is the resolved SectionClass, so it follows the Title-based
		// default when SectionClass is not set explicitly.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}
		#endregion

		#region ApplyTransformation
		// The abstract form output must parse as a single-rooted XML document. The layout node is
		// expected to have a LayoutDefinitionAttributesNode child whose InternalName equals
		// LayoutSlotName. Its XPath expression picks the target tables in the layout XML.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// generate initial XmlDocument with copy of inside of the formsection
			var xmlAttr = new XmlDocument();
			xmlAttr.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			
			// Only the inner XML is kept, so the outer wrapper element of the rendered section is
			// dropped.
			string proxyForm = xmlAttr.DocumentElement.InnerXml;
			
			LayoutDefinitionAttributesNode attributesLayout = (LayoutDefinitionAttributesNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			XmlNodeList attributesTables = xml.SelectNodes(attributesLayout.AttributesTableXpathSearchExpression);
			
			// Every matched table gets the same controlName and the same copied content, so
			// several matches produce duplicated sections under one container name.
			foreach (XmlNode attrTable in attributesTables)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(attrTable, "controlName", this.ControlResponsiveTable_ContainerNode());
				attrTable.InnerXml = proxyForm;
			}
		}
		#endregion
		#region ApplyTransformationToHtmlForm
		// Same flow as ApplyTransformation, but it renders the HTML form, uses the slot's HTML
		// XPath and sets the id attribute instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// generate initial XmlDocument with copy of inside of the formsection
			var xmlAttr = new XmlDocument();
			xmlAttr.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			
			string proxyForm = xmlAttr.DocumentElement.InnerXml;
			
			LayoutDefinitionAttributesNode attributesLayout = (LayoutDefinitionAttributesNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			
			XmlNodeList attributesTables = htmlForm.SelectNodes(attributesLayout.AttributesTableHTMLXpathSearchExpression);
			
			foreach (XmlNode attrTable in attributesTables)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(attrTable, "id", this.ControlResponsiveTable_ContainerNode());
				attrTable.InnerXml = proxyForm;
			}
		}
		#endregion
		#region AddControlsToTransformationMap
		// Maps the slot's "Action" container control onto this section's responsive container.
		// Assigning through the indexer replaces any earlier entry for that key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode attributesLayout = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[attributesLayout.GetControlNameFromId(ATTRIBTUE_MOBILE_MAIN_CONTAINER_MAP_KEY)] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion
		#region GetVariables
		// Produces the hidden SDT variable only for an SDT-based section, typed from the SDT. The
		// "SDTVariable" id matches the VariableDef, which fixes the variable's name pattern.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, eDBType.UNDEFINED));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}
		#endregion
		#region GenerateLoadSDTHelperCode
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// Example: BasedOnSDT set and BasedOnSDTLevel empty gives a comment stub naming the
			// section's SDT variable. With a level set, or without an SDT, no code is generated
			// and null is returned.
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel)) return null;
			
			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}
		#endregion
		#region GetMethodParameters
		// The generated methods of this node take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		#endregion
		#region KeepUserParameters
		// Returning false means parameters a user added to these methods are not preserved.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
		#region GenerateToggleSubroutineCode
		// Toggle, initialization and click code all come from CardComponentGeneratorHelper, which
		// shares the collapsible title behaviour with other card components.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);		
		}
		#endregion
		#region AppendInitializationCode
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}
		#endregion
		#region GenerateTitleClickEvent
		// The title text block click and the collapsible image click share the same generated
		// event body.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		#region BasedOnSDTVariableName
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion
		#region GetLevelSDT

		// Resolution order: first this node's own variable when it is bound to a whole SDT; then
		// the nearest SDT-bearing ancestor, either a grid's main SDT or, recursively, another
		// attributes section's level. Example: a section with level "Items" inside a section based
		// on SDT Order without a level returns the outer section's SDT variable name. If none of
		// these applies, it throws.
		internal string GetLevelSDT()
		{
			// the node is based on an SDT without level, so its own variable holds the data
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			BaseDesignerNode parentGridNode = CommonHelpers.GetParentSDTNode(this);
			if (parentGridNode is BaseGridNode)
				return (parentGridNode as BaseGridNode).GetMainSDT();

			// is parent other AttributesNode
			if (parentGridNode is AttributesNode)
				return ((AttributesNode)parentGridNode).GetLevelSDT();

			// no grid or attribute has assigned BasedOnSDT
			//		This case throws exception because is not a valid scenario
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, 
				GetBasedOnSdtElementName(this.BasedOnSdtObject, BasedOnSDTLevel)));
		}
		#endregion
		#region GetHelpPageId

		// Different help pages for the summary inside a grid and for a standalone section.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
			{
				return 20003;
			}

			return 19925;
		}
		#endregion

		/// <summary>
		/// Invoke from attribute to infer attribute or variables
		/// when user intent to Infer content on its structure.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// One new child is appended per candidate, in list order; an empty list adds nothing.
			// SDT-based sections always get SDT fields, whatever useAttributes says.
			foreach (AbstractAttribute attribute in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{	
					if (useAttributes)
					{
						AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
						// The attribute node references the candidate's underlying attribute by
						// its object key.
						attNode.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
						attNode.Visible = attribute.VisibleDefault;

						this.AddNewChild(attNode);
					}
					else
					{
						VariableNode variable = new VariableNode(this, this.FormDesignerPart);
						// The variable copies the candidate's BasedOn, so it takes its type from
						// the same source as the attribute.
						variable.BasedOn = attribute.BasedOn;
						variable.Visible = attribute.VisibleDefault;
					
						this.AddNewChild(variable);
					}
				}
				else
				{
					SDTVariableNode sdtVar = new SDTVariableNode(this, this.FormDesignerPart);
					// SDT fields are matched by the candidate's name, so the name must exist as a
					// field of the section's SDT level.
					sdtVar.Field = attribute.Name;
					sdtVar.Visible = attribute.VisibleDefault;
					
					this.AddNewChild(sdtVar);
				}
			}
		}
	}
}
