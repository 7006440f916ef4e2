/*
 * Defines a designer node for a section of fields on a web panel form. It limits which child nodes
 * may be added and stores its settings (title, icon, collapsing, slot, class, SDT binding,
 * responsive sizes) in the base property bag. It decides which settings are shown and what their
 * defaults are from the form's generator, the parent node and the designer settings. For output it
 * builds either a plain table form or a responsive form wrapped by the card helpers. The layout
 * transformation methods parse that output as XML and insert it into the layout slot whose
 * InternalName equals LayoutSlotName. When bound to an SDT it adds a variable and helper code, and
 * GetLevelSDT finds the SDT variable that child fields read from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in these MethodDef, ControlDef and VariableDef attributes are the keys that the
	// Control*, Event* and BasedOnSDTVariableName methods below pass to GetControlNameFromId,
	// GetEventNameFromId and GetVariableNameFromId. Renaming an id here means changing the
	// matching string in those calls.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[MethodDef("TitleClick", MethodType_Enum.EventDef, MethodVisibilityType_Enum.BodyOnly, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.EventDef, MethodVisibilityType_Enum.BodyOnly, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.HelperMethod, MethodVisibilityType_Enum.FullDefinition, "'U_LoadSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.HelperMethod, MethodVisibilityType_Enum.BodyOnly, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.WebTable, ControlVisibilityType_Enum.BodyOnly, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.WebTable, ControlVisibilityType_Enum.BodyOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.BodyOnly, "{InternalName}_SDT", true)]
	[ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.BodyOnly, "CollapsibleImageContainer_{InternalName}", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
		IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the node types that may be added under this section. It is an iterator, so the SDT
		// checks at the end run each time the list is enumerated, not when the node is created.
		[MethodImpl(MethodImplOptions.NoInlining)]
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
			// A section bound to an SDT also accepts SDT field nodes and nested sections, and a
			// nested section can itself bind to a level of the SDT.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode
				&& (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Inside a grid or a multiple selection node the section shows as "Summary"
				// instead of the base caption.
				return (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode) ? "Summary" : base.InternalCaption;
			}
		}

		// Yields new instances of eight commands on each enumeration, so no command object is
		// shared between calls.
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		#region NodeProperties

		// An empty Title hides IconImage, Collapsible and StartCollapsed (see IsVisibleProperty),
		// skips the title row in GetWebForm and picks the no-title default for SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("Title"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[KBObjectReferenceSettings(typeof(Image))]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("IconImage", value); }
		}

		// Shown only when a Title is set and the form uses the ExtGeneXusNet20 generator.
		// StartCollapsed is only offered when this is true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("Collapsible"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Collapsible", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("StartCollapsed"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		// Read-only in the designer. When it is set, it must equal the InternalName of a
		// LayoutDefinitionAttributesNode in the layout definition, because the transformation
		// methods and the DescriptionsLayout default look that node up by this name.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Restricted to Left or Top. When no value is stored, GetDefaultValue supplies one from
		// the layout slot or from the designer settings.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("DescriptionsLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<AlignEnum>("Align"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Align", value); }
		}

		// The getter reads through BaseDesignerNode.GetClassType rather than the bag alone. Its
		// default depends on whether Title is empty.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "SectionClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SectionClass", value); }
		}

		// Setting this reference adds SDT field nodes and nested sections to the allowed children,
		// makes GetVariables emit an SDT variable, and makes InferAttributesContentFromAttributes
		// create SDT field nodes.
		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		// Empty means the section is bound to the root of its SDT. In that case
		// GenerateLoadSDTHelperCode emits code and GetLevelSDT returns this node's own variable.
		// Otherwise both defer to ancestors or emit nothing.
		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("BasedOnSDTLevel"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		// Decides per property whether the designer shows it, based on the root form's generator,
		// Title, Collapsible and the parent. For example, with the ExtGeneXusNet20 generator,
		// Title "Orders" and Collapsible false, IconImage and Collapsible are shown but
		// StartCollapsed is hidden.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IconImage":
				case "Collapsible":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ExtGeneXusNet20)
						return false;
					return (!String.IsNullOrEmpty(this.Title));
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ExtGeneXusNet20)
						return false;
					if (String.IsNullOrEmpty(this.Title))
						return false;
					return this.Collapsible;
				case "Align":
					// Align is used only by the HTML generator, while SectionClass and
					// ResponsiveSizes apply only to ExtGeneXusNet20.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
				case "SectionClass":
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ExtGeneXusNet20;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a free style section the SDT settings stay hidden until an SDT has
					// already been set. Under any other parent they are always shown.
					return (this.Parent is FreeStyleSectionNode) ? this.BasedOnSDT != null : true;
			}
			// Any property not listed above is always visible.
			return true;
		}

		#region Cards

		// Supplies defaults for the four properties marked with a default resolver and returns
		// true only when a value was produced. Asking for any other property throws, so a new
		// default resolver attribute needs a matching branch here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else if (propertyName == "Align")
			{
				// Right alignment is the default in the same grid and multiple selection contexts
				// where InternalCaption reads "Summary". Left is used everywhere else.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					value = AlignEnum.Right;
				else
					value = AlignEnum.Left;
			}
			else if (propertyName == "DescriptionsLayout")
			{
				// A section placed in a layout slot takes the slot's own descriptions layout. A
				// section outside a slot falls back to the panel-wide designer setting.
				if (!string.IsNullOrEmpty(LayoutSlotName))
					value = GetDescriptionsLayoutFromLayoutObject();
				else
				{
					var webFormSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webFormSettings.DescriptionsLayout;
				}
			}
			else if (propertyName == "SectionClass")
			{
				// Picks one of two class names from the designer settings, depending only on
				// whether Title is empty, and wraps it in a ClassType for the form's model.
				if (!string.IsNullOrEmpty(Title))
					value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
				else
					value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			return value != null;
		}


		/// <summary>
		/// Gets the descriptions layout from layout definition attributes node or uses "Top" as default value.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Goes to the nearest LayoutContentNode ancestor and looks through its layout
			// definition elements for the first attributes node whose InternalName equals
			// LayoutSlotName. If none matches, "Top" is returned.
			LayoutDefinitionAttributesNode layoutAttributesNode = ((LayoutContentNode)GetParent<LayoutContentNode>())
				.GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
			if (layoutAttributesNode == null)
				return "Top";
			else
				return layoutAttributesNode.DefaultDescriptionsLayout;
		}


		// Row and cell layout is computed entirely by WebFormHelper from this node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region Generator

		#region IWebFormGenerator

		// Builds the plain table form: a single table, an optional title row, then one row holding
		// the generated fields. ApplyTransformationToHtmlForm parses this result with XmlDocument,
		// so it must stay well-formed XML with a single root element.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> sectionParameters = new Dictionary<string, object>();
			// Left alignment adds no align parameter. Only Center and Right are written to the
			// table.
			if (this.Align == AlignEnum.Center)
				sectionParameters.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				sectionParameters.Add("align", "right");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, sectionParameters));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				// The title uses the control name from the TitleTextblock id and the fixed class
				// TextBlock_Subtitle, not SectionClass.
				sb.Append(WebForm.TextBlock(GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title));
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			// The helper appends the child fields directly to sb through the ref parameter,
			// between the opening and closing cell tags around it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		// Builds the responsive form used by the abstract layout: a card start, a responsive table
		// holding the fields, then a card end. ApplyTransformation keeps only the content inside
		// the root element of this output.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(html, this);

			// The container table id is registered in the root form's NonDeletableTables before
			// the table is generated, and it is the same id passed to the generator.
			string id = ControlAttributesContainerTable();

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(id);//make the control non-deletable
			WebFormHelper.GenerateResponsiveAttributesInFormSection(id, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref html, webFormPart);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(html);
			return html.ToString();
		}

		#endregion

		#endregion

		#region Code Gen

		//Controls

		/// <summary>
		/// Gets the name of the Container table for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlResponsiveTable_ContainerNode()
		{
			// This name becomes the controlName or id of each slot element replaced by the
			// transformation methods, and the target of the Action entry in
			// AddControlsToTransformationMap.
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Gets the name of Attributes Title Cell
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		/// <summary>
		/// Gets the name of the Title Container table for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		/// <summary>
		/// Gets the name of the Title Icon for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}

		/// <summary>
		/// Gets the name of the Title TextBlock for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}

		/// <summary>
		/// Gets the name of the Icon container for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}

		/// <summary>
		/// Gets the name of the Icon for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}

		/// <summary>
		/// Gets the name of the Container table for Attributes node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}


		//Events

		/// <summary>
		/// Gets the name of CollapsibleSection Subroutine
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string EventToggleSubroutine()
		{
			// Resolved from the ToggleSubroutine method id, which CardComponentGeneratorHelper
			// uses for collapsing and expanding.
			return GetEventNameFromId("ToggleSubroutine");
		}

		/// <summary>
		/// Gets the name of the collapsible section opened icon reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public KBObjectReference GetCollapsibleOpenImage()
		{
			// The open and collapsed images come from the panel-wide designer settings, so every
			// section on the form shares them.
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		/// <summary>
		/// Gets the name of the collapsible section closed icon reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		/// <summary>
		/// Gets the theme class for the icon.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetIconThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		/// <summary>
		/// Gets the name of the class for the collapsible container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetCollapsedContainerThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		/// <summary>
		/// Gets the name of the class for the class type that is applied to the container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetComponentThemeClass()
		{
			// Uses the resolved SectionClass, so a section with no stored class yields the
			// title-dependent default from GetDefaultValue.
			return SectionClass.ToString();
		}

		#endregion


		#region ILayoutRenderable

		/// <summary>
		/// Applies transformation in xml reference based on transformation node.
		/// Uses the generated abstract web form to determine the attributes or attributes container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Replaces the content of each element in the layout XML that the slot's XPath
			// expression matches. Each match gets this section's abstract form and takes this
			// section's container table name as its controlName.
			string innerXml = string.Empty;

			XmlDocument xd = new XmlDocument();
			// The form is generated from the WebFormPart of the object being designed, then parsed
			// so that only the root's inner XML is inserted.
			xd.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			innerXml = xd.DocumentElement.InnerXml;

			// A child of layoutNode whose InternalName equals LayoutSlotName is a precondition.
			// Its search expression is read in the next statement.
			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n)=>n.InternalName == LayoutSlotName);

			// Every matched element receives the same inner XML, so a slot matched more than once
			// repeats the section's content.
			foreach (XmlNode currentNode in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(currentNode, "controlName", this.ControlResponsiveTable_ContainerNode());
				currentNode.InnerXml = innerXml;
			}
		}


		/// <summary>
		/// Applies transformation in html form document based on transformation node.
		/// Uses the generated web form to determine the attributes or attributes container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// The HTML counterpart of ApplyTransformation. It uses GetWebForm and the slot's HTML
			// XPath expression, and writes the container table name as "id" rather than
			// "controlName".
			string innerHtml = string.Empty;

			XmlDocument xd = new XmlDocument();
			xd.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			innerHtml = xd.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			foreach (XmlNode currentNode in htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(currentNode, "id", this.ControlResponsiveTable_ContainerNode());
				currentNode.InnerXml = innerHtml;
			}
		}

		/// <summary>
		/// Adds all controls to be used when replacing the content in the transformed web part.
		/// Controls are added to the Action parameter
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the slot's Action control name to this section's container table name,
			// overwriting any earlier entry for that key. The variable maps are left untouched.
			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			controlNameMap[attributesNode.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region IVariablesGenerator Members

		// Yields at most one variable, and only when the section is bound to an SDT. The
		// variable's custom type is the SDT resolved through the form's model, and it is
		// registered under the SDTVariable id declared on the class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			AttributesNode attributesNode = this;

			if (attributesNode.BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);

				KBModel model = attributesNode.FormDesignerPart.Model;

				variable.SetPropertyValue("ATTCUSTOMTYPE",
					AttCustomType.CreateFromObject(attributesNode.BasedOnSDT.GetKBObject(model) as SDT,
						eDBType.UNDEFINED));

				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// Produces no code when the section is not bound to an SDT, or when it is bound to a
			// level. Only a section bound to the root of its SDT gets the load placeholder naming
			// its variable.
			if (BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel))
				return null;
			return String.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// This node's generated methods take no parameters.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returning false means parameters edited by the user on these methods are not
			// preserved.
			return false;
		}

		#endregion

		#region ICardComponent

		/// <summary>
		/// Generates the code for the ToggleSubroutine
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			// All collapsing logic is shared through CardComponentGeneratorHelper, which receives
			// this node and its designer part.
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		/// <summary>
		/// Appends the code required to initialize Collapsible Sections
		/// </summary>
		/// <param name="sb">The string builder to append to</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		/// <summary>
		/// Generates the code for clicking over the title.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			// Implements both the TitleClick and CollapsibleImageClick events, so clicking the
			// title and clicking the image produce the same body.
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Gets the attributes-based-on-sdt-variable-name.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string BasedOnSDTVariableName()
		{
			// Resolved from the SDTVariable id, the same id under which GetVariables registers the
			// variable.
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Gets the name of the sdt level, searching the parent nodes when this node does not define one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLevelSDT()
		{
			// A section bound to the root of its own SDT (no level set) uses its own variable. Otherwise the
			// name is resolved through the nearest SDT-bound ancestor, and this can recurse up
			// through nested sections.
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			// A grid ancestor supplies its main SDT. A section ancestor repeats this resolution
			// from its own position. For example, a nested section with a level inside a section
			// bound to an SDT root returns the outer section's variable. If there is no such
			// ancestor, or it is of any other type, an exception names this node.
			BaseDesignerNode n = CommonHelpers.GetParentSDTNode(this);
			if (n is BaseGridNode)
				return ((BaseGridNode)n).GetMainSDT();
			if (n is AttributesNode)
				return ((AttributesNode)n).GetLevelSDT();

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
																   this.Name));
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// A section inside a grid gets a different help page from a section placed anywhere
			// else.
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}

		#region InferAttributesContentFromAttributes

		// Adds one child per candidate, in list order, so an empty list adds nothing. In an
		// SDT-bound section each candidate becomes an SDT field node named after the candidate and
		// useAttributes is ignored. Otherwise useAttributes chooses between an attribute node
		// referencing the candidate's BasedOn key and a variable node based on the same BasedOn.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute attrib in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attr = new AttributeNode(this, this.FormDesignerPart);
						attr.Attribute = new KBObjectReference(attrib.BasedOn.ObjKey);
						// Each new child starts with the candidate's default visibility, whichever
						// node type is created.
						attr.Visible = attrib.VisibleDefault;
						this.AddNewChild(attr);
					}
					else
					{
						VariableNode var = new VariableNode(this, this.FormDesignerPart);
						var.BasedOn = attrib.BasedOn;
						var.Visible = attrib.VisibleDefault;
						this.AddNewChild(var);
					}					
				}
				else
				{
					SDTVariableNode var = new SDTVariableNode(this, this.FormDesignerPart);
					var.Field = attrib.Name;
					var.Visible = attrib.VisibleDefault;
					this.AddNewChild(var);
				}
			}
		}

		#endregion
	}
}
