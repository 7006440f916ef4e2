/*
 * Defines a designer node for a section of attributes, variables and other child nodes on a web
 * panel, optionally bound to an SDT. Its properties feed visibility and default-value resolvers
 * that depend on the form's generator, the title and the parent node. The same node renders either
 * an HTML table layout (GetWebForm) or a responsive abstract layout (GetAbstractWebForm), and the
 * transformation methods insert that rendered markup into a layout slot chosen by LayoutSlotName.
 * When an SDT is set, it also declares an SDT variable and supplies generated code for the load,
 * toggle and click methods declared on the class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Renderers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef id here is the key later passed to
	// GetControlNameFromId, GetVariableNameFromId, GetEventNameFromId or
	// BaseDesignerNodeMethodImplementerAttribute, so a renamed id must be renamed in both places;
	// UserSDTLoad is the only definition marked Optional, all others are Mandatory.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Mandatory, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Mandatory, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "Icon_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Mandatory, "{InternalName}_SDT", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Optional, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Twenty child types are offered unconditionally; the SDT-related types are appended only
		// when an SDT is reachable, so the allowed set changes as BasedOnSDT or the parent chain
		// changes.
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
			// A section with its own SDT accepts SDT field nodes and nested attributes sections; a
			// section without one accepts SDT field nodes only when its grandparent is a
			// FreeStyleGridNode that has a GridSDT, and never a nested AttributesNode.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		#region Properties

		// Under a grid or a multiple-selection node the section is captioned "Summary" regardless
		// of its name.
		public override string InternalCaption
		{
			get
			{
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
				{
					return "Summary";
				}
				else
					return base.InternalCaption;
			}
		}
		// Eight commands, yielded lazily in this order, offering grids, attribute sets, an SDT or
		// multiple selection built from transactions, data providers or SDTs.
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
		// An empty title changes more than the caption: it hides Collapsible, IconImage and
		// StartCollapsed in IsVisibleProperty and picks the without-title default class for
		// SectionClass.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Shown only for the abstract layout generator and only when Title is non-empty, as
		// decided in IsVisibleProperty.
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DescriptionAttribute("Icon")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference IconImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool Collapsible
		{
			get { return this.GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// Visible only when both a title is set and Collapsible is true under the abstract layout
		// generator.
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool StartCollapsed
		{
			get { return this.GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// Read-only in the designer; when non-empty it names the layout slot whose definition
		// supplies the DescriptionsLayout default and whose XPath expressions the transformation
		// methods use.
		[DefaultValue("")]
		[NodePropertyDefinition, ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Limited to Left or Top; its default comes from GetDefaultValue and depends on whether
		// the node sits in a layout slot.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return this.GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		// Read through GetClassType rather than GetPropertyValue; its default is recalculated from
		// Title.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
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

		// Resolves BasedOnSDT against the designer's model; yields null when no reference is set
		// or when the resolved object is not an SDT.
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			}
		}

		// An empty level means the section works on the SDT's root, which is the case where
		// GenerateLoadSDTHelperCode emits code and GetLevelSDT returns this node's own variable.
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel
		{
			get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Value resolvers

		// Most cases cast the root element to WebFormNode and check its generator: Align is
		// HTML-only, while SectionClass, ResponsiveSizes, Collapsible, IconImage and
		// StartCollapsed need the abstract layout generator, with the last three also gated on
		// Title and Collapsible; any name not listed is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "StartCollapsed":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout && !String.IsNullOrEmpty(this.Title) && this.Collapsible;
					}
				// Inside a FreeStyleSectionNode the SDT properties are hidden until an SDT is set;
				// once BasedOnSDT has a value they stay visible there too.
				case "BasedOnSDTLevel":
					{
						return !(Parent is FreeStyleSectionNode) || this.BasedOnSDT != null;
					}
				case "Collapsible":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout && !String.IsNullOrEmpty(this.Title);
					}
				case "Align":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
					}
				case "BasedOnSDT":
					{
						return !(Parent is FreeStyleSectionNode) || this.BasedOnSDT != null;
					}
				case "SectionClass":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
					}
				case "IconImage":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout && !String.IsNullOrEmpty(this.Title);
					}
				case "ResponsiveSizes":
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
					}
				case "Title":
					{
						return true;
					}
			}
			return true;
		}

		// Returns true only when a non-null default was produced; a property name without a case
		// throws WebPanelDesignerException instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					{
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}
				case "Align":
					{
						// Sections inside grids or multiple-selection nodes default to right
						// alignment, all others to left.
						if (this.Parent is BaseGridNode)
						{
							value = AlignEnum.Right;
						}
						else if (this.Parent is MultipleSelectionNode)
						{
							value = AlignEnum.Right;
						}
						else
						{
							value = AlignEnum.Left;
						}
						break;
					}
				case "DescriptionsLayout":
					{
						// Outside a layout slot the designer-wide setting applies; inside one the
						// slot's own definition decides.
						if (String.IsNullOrEmpty(this.LayoutSlotName))
						{
							value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
						}
						else
						{
							value = GetDescriptionsLayoutFromLayoutObject();
						}
						break;
					}
				case "SectionClass":
					{
						// Both branches build a ClassType from settings, choosing the with-title
						// or without-title class name by whether Title is empty.
						if (String.IsNullOrEmpty(this.Title))
						{
							value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
						}
						else
						{
							value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
						}
						break;
					}
				default:
					{
						throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}
			return value != null;
		}

		// Takes the nearest LayoutContentNode ancestor, looks through its layout definition for
		// the attributes slot whose InternalName equals LayoutSlotName, and falls back to "Top"
		// when no slot matches, for example after the slot was dropped from the layout.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layoutDefinition = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((atts) => atts.InternalName == this.LayoutSlotName);
			if (layoutDefinition == null)
			{
				return "Top";
			}
			return layoutDefinition.DefaultDescriptionsLayout;
		}

		#endregion

		#region IGetIndexedRowsCells Members

		// Row and cell layout of the children is computed entirely by WebFormHelper.GetRowsCells.
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Members

		// Builds an HTML table: Center and Right add an align attribute while Left adds none, a
		// non-empty Title adds a first row, and the generated children always fill a second row;
		// for example Title "Customer" with Align Right gives an align="right" table with two
		// rows.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webFormSB = null;

			Dictionary<string, object> attributes = new Dictionary<string, object>();
			{
				if (this.Align == AlignEnum.Center)
				{
					attributes.Add("align", "center");
				}
				else if (this.Align == AlignEnum.Right)
				{
					attributes.Add("align", "right");
				}
			}

			string titleContent = null;
			if (!String.IsNullOrEmpty(this.Title))
			{
				titleContent = WebForm.TextBlock(ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title);
			}

			webFormSB = new StringBuilder();
			{
				webFormSB.Append(WebForm.BeginTable(String.Empty, String.Empty, null, null, attributes));
				if (!String.IsNullOrEmpty(this.Title))
				{
					webFormSB.Append("<TR><TD>");
					webFormSB.Append(titleContent);
					webFormSB.Append("</TD></TR>");
				}
				webFormSB.Append("<TR><TD>");

				// The helper appends the children's markup into the same builder through the ref
				// parameter, between the row tags opened and closed around it.
				WebFormHelper.GenerateAttributesInFormSection(this, ref webFormSB, webFormPart);

				webFormSB.Append("</TD></TR>");
				webFormSB.Append(WebForm.EndTable());
			}
			return webFormSB.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Wraps the responsive content between the card component start and end markup; the
		// container table name is computed first so it can be registered in the root form's
		// NonDeletableTables before the content is generated.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webFormSB = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(webFormSB, this);
			string attContainerTableName;

			attContainerTableName = ControlAttributesContainerTable();

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attContainerTableName);
			// ResponsiveSizes is passed along so the helper can size the children inside the
			// container table.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(attContainerTableName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref webFormSB, webFormPart);

			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(webFormSB);
			return webFormSB.ToString();
		}

		#endregion

		#region Controls

		// Each accessor passes a ControlDef id verbatim, so the strings must match the class
		// attributes exactly, including the lowercase "b" in "TitleTextblock".
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}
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

		#endregion

		#region Events

		// Resolves the event name through the "ToggleSubroutine" MethodDef id.
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		#endregion

		#region Abstract WebForm properties methods

		// The collapsible images and the icon and collapsed container classes come from the shared
		// designer settings, so every AttributesNode in the form uses the same values.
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

		// Unlike the other theme getters, the component class comes from this node's SectionClass,
		// so it follows the title-dependent default.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}
		#endregion
		#region Transformation Map methods
		// Renders the abstract form, parses it as XML and keeps only the root element's inner XML,
		// then puts that content into every node of the layout XML matched by the slot's XPath and
		// renames each match to the container table; the rendered markup must be well-formed XML,
		// and a slot named LayoutSlotName must exist in layoutNode.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string attributesContent;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

			attributesContent = doc.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode layoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode attTable in xml.SelectNodes(layoutDefinition.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(attTable, "controlName", this.ControlResponsiveTable_ContainerNode());
				attTable.InnerXml = attributesContent;
			}
		}
		// Same steps as ApplyTransformation, but it renders the HTML form, uses the slot's HTML
		// XPath expression and sets the "id" property instead of "controlName".
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string attributesContent;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

			attributesContent = doc.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode layoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode attTable in htmlForm.SelectNodes(layoutDefinition.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(attTable, "id", this.ControlResponsiveTable_ContainerNode());
				attTable.InnerXml = attributesContent;
			}
		}

		// Maps the slot definition's "Action" control name to this node's container table name;
		// the indexer replaces any earlier mapping for that key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutDefinition = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[layoutDefinition.GetControlNameFromId("Action")] = GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion


		#region IVariablesGenerator

		// Declares one variable, typed as the selected SDT through ATTCUSTOMTYPE and tagged with
		// the "SDTVariable" id from VariableDef, when BasedOnSDT is set; otherwise it yields
		// nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varsPart);

				object customTypeAttribute = AttCustomType.CreateFromObject(this.BasedOnSdtObject, Jalnora.Genexus.Common.eDBType.GX_SDT);
				variable.SetPropertyValue("ATTCUSTOMTYPE", customTypeAttribute);

				yield return new FormVariable(variable, "SDTVariable");
			}

		}

		#endregion

		#region IMethodsGenerator
		// Only a root-level SDT section gets load code, which is a single comment line naming its
		// SDT variable, e.g. a variable named X gives "// Load content in SDT X"; null is returned
		// when there is no SDT or a level is set.
		[BaseDesignerNodeMethodImplementerAttribute("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT == null || !string.IsNullOrEmpty((this.BasedOnSDTLevel)))
				return null;

			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		// No parameters are generated for any method, and user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Toggle, initialization and click code all come from CardComponentGeneratorHelper, which
		// receives this node and its designer part.
		[BaseDesignerNodeMethodImplementerAttribute("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}
		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}
		// One generator serves both the collapsible image click and the title click events, so the
		// two produce the same code.
		[BaseDesignerNodeMethodImplementerAttribute("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementerAttribute("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion
		#region Relations
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		// A root-level SDT section answers with its own variable; otherwise it asks the node
		// returned by CommonHelpers.GetParentSDTNode, taking a grid's main SDT or recursing into a
		// parent attributes section, so a section at level "Items" inside an SDT-based section
		// resolves to that parent's variable.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return BasedOnSDTVariableName();
			BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (parent is BaseGridNode)
			{
				return ((BaseGridNode)parent).GetMainSDT();
			}
			else if (parent is AttributesNode)
			{
				return ((AttributesNode)parent).GetLevelSDT();
			}
			else
				throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}
		#endregion
		#region Help methods

		// Sections inside grids use one help page id, all others another.
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
			{
				//El nodo es parte de un BaseGridNode
				return 20003;
			}
			return 19925;
		}

		#endregion
		// Appends one child per candidate, in list order, copying VisibleDefault; an empty list
		// adds nothing.
		public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute aa in candidateAttributes)
			{
				// Without an SDT, useAttributes chooses between attribute nodes referencing the
				// candidate's object and variable nodes based on it; with an SDT, every candidate
				// becomes an SDT field node by name and useAttributes is ignored.
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode an = new AttributeNode(this, this.FormDesignerPart);
						an.Attribute = new KBObjectReference(aa.BasedOn.ObjKey);
						an.Visible = aa.VisibleDefault;
						AddNewChild(an);
					}
					else
					{
						VariableNode vn = new VariableNode(this, this.FormDesignerPart);
						vn.BasedOn = aa.BasedOn;
						vn.Visible = aa.VisibleDefault;
						AddNewChild(vn);
					}
				}
				else
				{
					SDTVariableNode vNode = new SDTVariableNode(this, this.FormDesignerPart);
					vNode.Field = aa.Name;
					vNode.Visible = aa.VisibleDefault;
					AddNewChild(vNode);
				}
			}
		}
	}
}
