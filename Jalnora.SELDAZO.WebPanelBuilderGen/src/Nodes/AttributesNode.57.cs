/*
 * Defines the designer node for a section of form fields. It declares which child nodes the
 * section accepts, its editable properties, and when each property is visible and what its default
 * is. It renders the section either as a plain HTML table (GetWebForm) or as a responsive card
 * (GetAbstractWebForm). The layout methods render the section, parse the result as XML and copy
 * its inner content into every element matched by the XPath of the layout slot whose InternalName
 * equals LayoutSlotName. When BasedOnSDT is set, the section adds a collection variable and
 * accepts SDT fields and nested sections, and GetLevelSDT resolves which SDT variable those
 * children bind to.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Parts;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands; 


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// VARIABLE GENERATORS
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Friend, "{InternalName}_SDT", true)]
	// METHOD GENERATORS
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Friend, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	// CONTROL GENERATORS
	[ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "Icon_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Friend, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.Friend, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Friend, "CollapsibleImage_{InternalName}", true)]
	// EVENT GENERATORS
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Friend, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Friend, "CollapsibleImage_{InternalName}.Click", true)]
	// NODE DEFINITION
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{

		#region VisualChildren Override

		// This is an iterator, so BasedOnSDT and Parent are read when the caller enumerates the
		// sequence, not when the method is called. The fixed types are always offered, and the
		// SDT-related types are added only in the two cases below.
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
			// A section bound to its own SDT accepts SDT field nodes and nested sections, so
			// deeper SDT levels can be laid out as sub-sections. This branch is tested first, so a
			// bound section never reaches the grid case.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// A section that is not bound to an SDT but whose grandparent is a free-style grid
				// with GridSDT set accepts SDT field nodes only, not nested sections.
				yield return typeof(SDTVariableNode);
			}
		}

		#endregion

		#region Properties Override

		// A section placed directly under any BaseGridNode or a MultipleSelectionNode is captioned
		// "Summary" in the designer; anywhere else the base caption is used.
		public override string InternalCaption
		{
			get
			{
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

		#endregion

		#region IGetCommands

		// Each enumeration creates new command instances, so callers never share command objects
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

		#endregion

		#region Node Properties

		// An empty Title hides IconImage, Collapsible and StartCollapsed, drops the title row from
		// GetWebForm and selects the without-title default for SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}


		// Only Image objects can be referenced. IsVisibleProperty shows this property only under
		// the Generation generator and only when Title is not empty.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				this.SetPropertyValue("IconImage", value);
			}
		}

		
		// This is shown under the same conditions as IconImage. StartCollapsed depends on it.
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
				this.SetPropertyValue("Collapsible", value);
			}
		}
        
		// The resolver names both Title and Collapsible, so visibility is re-evaluated when either
		// one changes. The property is shown only under Generation, with a non-empty Title and
		// with Collapsible true.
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
				this.SetPropertyValue("StartCollapsed", value);
			}
		}

		// This is read-only in the property grid. It must match the InternalName of a slot in the
		// layout definition. When it is empty, the DescriptionsLayout default comes from the
		// designer settings instead of the layout object.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]        
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}
		// IDescriptionsLayout

		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			// The only values offered are Left and Top. The default is recomputed when the parent
			// changes; see the DescriptionsLayout case in GetDefaultValue.
			get
			{
				return base.GetPropertyValue<string>("DescriptionsLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionsLayout", value);
			}
		}

		// Only GetWebForm reads this, and IsVisibleProperty shows it only under the Deploy
		// generator. The default is Right under a grid or multiple selection and Left elsewhere.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get
			{
				return base.GetPropertyValue<AlignEnum>("Align");
			}
			set
			{
				this.SetPropertyValue("Align", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			// This reads through GetClassType instead of GetPropertyValue. The default is tied to
			// Title, so adding or clearing a title switches between the with-title and
			// without-title default classes.
			get
			{
				return ((ClassType)BaseDesignerNode.GetClassType(this, "SectionClass"));
			}
			set
			{
				this.SetPropertyValue("SectionClass", value);
			}
		}

		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			// Setting this makes GetVariables emit a collection variable of this SDT and widens
			// the allowed child types. GetLevelSDT then returns this section's own variable when
			// BasedOnSDTLevel is empty.
			get
			{
				return base.GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDT", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get
			{
				// Empty means this section owns the SDT's top-level variable. A non-empty value
				// stops GenerateLoadSDTHelperCode from emitting code and sends GetLevelSDT up to
				// the parent SDT node.
				return base.GetPropertyValue<string>("BasedOnSDTLevel");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDTLevel", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// The default is recomputed by WebFormHelper whenever nodes are added or removed.
			// GetAbstractWebForm passes this value to the responsive generator.
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		#endregion

		#region Methods

		// NodeIsVisibleProperty interface.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every case except the SDT ones reads the generator from the root element, which is
			// expected to be a WebFormNode. Property names not listed here are visible.
			switch (propertyName)
			{
				// The responsive properties appear only under Generation and Align only under
				// Deploy, so only one layout style is editable at a time.
				case "ResponsiveSizes":
				case "SectionClass":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generation);
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Deploy);

				// All three conditions must hold. For example, under Generation with Title
				// "Orders" and Collapsible false, this property stays hidden.
				case "StartCollapsed":
					{
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Generation || string.IsNullOrEmpty(this.Title))
						{
							return false;
						}
						return this.Collapsible;
					}

				case "Collapsible":
				case "IconImage":
					{
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Generation)
						{
							return false;
						}
						return !string.IsNullOrEmpty(this.Title);
					}

				// Under a FreeStyleSectionNode, the SDT properties are shown only after BasedOnSDT
				// is already set. Under any other parent, break falls through to return true.
				case "BasedOnSDTLevel":
				case "BasedOnSDT":
					if (this.Parent is FreeStyleSectionNode)
					{
						return this.BasedOnSDT != null;
					}
					break;
			}

			return true;
		}

		#endregion

		#region GetDefaultValue

		// The return value reports whether a non-null default was produced. A null ResponsiveSizes
		// result therefore yields false rather than an error.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				case "Align":
					// This uses the same parent test as InternalCaption, so sections that read
					// "Summary" are right-aligned by default.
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
					{
						// With no layout slot, the global designer setting applies. Otherwise the
						// slot's own default is used, falling back to "Top" when the slot cannot
						// be found.
						if (string.IsNullOrEmpty(this.LayoutSlotName))
						{
							WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
							value = settings.DescriptionsLayout;
						}
						else
						{
							value = this.GetDescriptionsLayoutFromLayoutObject();
						}
						break;
					}

				case "SectionClass":
					{
						// The two branches differ only in which settings class name seeds the
						// ClassType.
						if (string.IsNullOrEmpty(this.Title))
						{
							WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
							value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
						}
						else
						{
							WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
							value = new ClassType(this.FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
						}
					}
					break;

				// Every property tagged with a default-value resolver needs a case above. Any
				// other name throws, with the property name and the node path in the message.
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		// Looks up the first attributes slot, among the LayoutContentNode ancestor's layout
		// elements, whose InternalName equals LayoutSlotName. When several share the name,
		// FirstOrDefault picks the first.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layoutAttributesNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

			if (layoutAttributesNode == null)
			{
				return "Top";
			}
			else
			{
				return layoutAttributesNode.DefaultDescriptionsLayout;
			}

		}

		#endregion

		#region IGetRowsCells

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region GetWebForm

		// Builds a two-row table. For example, Align Right with Title "Orders" yields a table with
		// align "right", a title row holding a TextBlock_Subtitle text block and a content row.
		// With an empty title, only the content row is emitted.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlBuilder = new StringBuilder();

			//TABLE STARTS
			Dictionary<string, object> kvp = new Dictionary<string, object>();

			switch (this.Align)
			{
				case AlignEnum.Center:
					{
						kvp.Add("align", "center");
						break;
					}
				case AlignEnum.Right:
					{

						kvp.Add("align", "right");
						break;
					}
				// Left, and any value other than Center or Right, adds no align entry, so the
				// table keeps its default alignment.
				default:
					break;
			}

			htmlBuilder.Append(Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, kvp: kvp));

			//IF THE ATTRIBUTES SECTION HAS TITLE
			if (!string.IsNullOrEmpty(this.Title))
			{
				//TR ATTRIBUTES OPEN
				htmlBuilder.Append("<TR><TD>");
				//TITLE TEXTBLOCK
				string title = Genexus.Common.Helpers.WebForm.TextBlock(ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title);

				htmlBuilder.Append(title);
				//TR ATTRIBUTES CLOSE
				htmlBuilder.Append("</TD></TR>");
			}

			// The content row is always emitted. The helper appends the child fields directly into
			// the same builder, which is passed by ref.
			htmlBuilder.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref htmlBuilder, webFormPart);
			htmlBuilder.Append("</TD></TR>");
			htmlBuilder.Append(Genexus.Common.Helpers.WebForm.EndTable());
			//TABLE ENDS

			return htmlBuilder.ToString();
		}

		#endregion

		#region GetAbstractWebForm

		// Wraps the responsive table in the card start and end markup from
		// CardComponentGeneratorHelper. The end must follow the table so the markup stays nested.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlBuilder = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(htmlBuilder, this);

			// The container table name is registered as non-deletable on the root form before the
			// table is generated.
			string containerTable = this.ControlAttributesContainerTable();
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTable);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref htmlBuilder, webFormPart);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(htmlBuilder);

			return htmlBuilder.ToString();
		}

		#endregion

		#region Control Name Getters

		// Each getter resolves a ControlDef id declared on the class through GetControlNameFromId.
		// The id strings must match the attribute ids exactly, including the lowercase b in
		// "TitleTextblock".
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

		// The event name comes from the MethodDef id "ToggleSubroutine", not from a ControlDef.
		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}

		#endregion

		// These four getters read values from the designer settings on every call. Nothing is
		// cached on the node.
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

		// The card theme class is the current SectionClass, whether set explicitly or taken from
		// its Title-dependent default.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		/** 
         * IDynamicLayoutContentNode interface
         **/
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// The abstract form must be well-formed XML, because it is parsed here. Only the inner
			// XML of its root element is kept, so the wrapper element itself is dropped.
			XmlDocument transformationDoc = new XmlDocument();
			transformationDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string transformationInnerXml = transformationDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			// Every node matched by the slot's XPath gets its controlName set to the container
			// table name and its content replaced by the rendered section.
			foreach (XmlNode matchingNode in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(matchingNode, "controlName", this.ControlResponsiveTable_ContainerNode());
				matchingNode.InnerXml = transformationInnerXml;
			}
		}

		// This mirrors ApplyTransformation for the HTML form. It renders GetWebForm instead,
		// matches with the slot's HTML XPath and sets the id attribute rather than controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument transformationDoc = new XmlDocument();
			transformationDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string transformationInnerXml = transformationDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			foreach (XmlNode matchingNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(matchingNode, "id", this.ControlResponsiveTable_ContainerNode());
				matchingNode.InnerXml = transformationInnerXml;
			}
		}

		// Maps the layout slot's "Action" control name to this section's container table name. The
		// indexer overwrites any earlier mapping for that key, and the other three maps are left
		// untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		// IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Yields at most one variable, and only when BasedOnSDT is set. Its type is a
			// collection of the SDT, and its id "SDTVariable" matches the VariableDef template
			// {InternalName}_SDT.
			if (this.BasedOnSDT != null)
			{
				Variable v = new Variable(varsPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, eDBType.COLLECTION));
				yield return new FormVariable(v, "SDTVariable");
			}
		}

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// Only a section that owns the top-level SDT variable, meaning the SDT is set and the
			// level is empty, gets the placeholder comment in its load subroutine. Returning null
			// produces no code for it.
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return null;
			}
			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		#region IMethodsGenerator Interface

		// Neither generated method takes parameters, and user-entered parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Method generator

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			// The toggle code is produced entirely by the shared card helper from this node and
			// its designer part.
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		#endregion

		#region Init code
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Initialization code is appended to the caller's builder rather than returned.
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		#endregion

		#region Events
		// Clicking the title and clicking the collapse image produce the same event code.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		// Resolution order: first this section's own variable when it owns the top level, then the
		// nearest SDT parent. For example, an outer section with BasedOnSDT and an empty level
		// gives an inner section with a level set the outer variable, by recursion, if
		// GetParentSDTNode returns the outer section.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}
			BaseDesignerNode parentAttsNode = CommonHelpers.GetParentSDTNode(this);
			if (parentAttsNode != null)
			{
				if (parentAttsNode is BaseGridNode)
				{
					return (parentAttsNode as BaseGridNode).GetMainSDT();
				}
				else if (parentAttsNode is AttributesNode)
				{
					return (parentAttsNode as AttributesNode).GetLevelSDT();
				}
			}
			// This is reached when no SDT parent exists or the parent is neither a grid nor a
			// section.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}

		#region Help

		public override int GetHelpPageId()
		{
			// Unlike InternalCaption, a MultipleSelectionNode parent is not singled out here and
			// gets the general page.
			if (this.Parent is BaseGridNode)
			{
				return 20003;
			}
			else
			{
				return 19925;
			}
		}

		#endregion

		#region Infer Attributes Content From Attributes

		// Adds one child per candidate, in list order, copying VisibleDefault to each. An
		// SDT-bound section always adds SDT field nodes named after the attribute and ignores
		// useAttributes. An empty list adds nothing.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute a in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						// An attribute child references the candidate's BasedOn object by its key,
						// while the variable branch below copies BasedOn itself.
						AttributeNode child = new AttributeNode(this, this.FormDesignerPart);
						child.Attribute = new KBObjectReference(a.BasedOn.ObjKey);
						child.Visible = a.VisibleDefault;
						this.AddNewChild(child);
					}
					else
					{
						VariableNode child = new VariableNode(this, this.FormDesignerPart);
						child.BasedOn = a.BasedOn;
						child.Visible = a.VisibleDefault;
						this.AddNewChild(child);
					}
				}
				else
				{
					SDTVariableNode child = new SDTVariableNode(this, this.FormDesignerPart);
					child.Field = a.Name;
					child.Visible = a.VisibleDefault;
					this.AddNewChild(child);
				}
			}
		}

		#endregion
	}
}
